using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using System;
using System.IO;

/// <summary>
/// Control overlay for the player scenes. Awake looks up every UI element by hierarchy path and
/// tag, and Init must run after it to apply saved settings and wire listeners. Renaming or moving a
/// node under Canvas breaks the matching Find and throws at startup.
/// </summary>
public class UILite : MonoBehaviour
{

	public Camera cameraL; // Camara for the left eye
	public Camera cameraR; // Camara for the right eye

	public bool pantallaCurva; //If this to true, the pantalla has a curve for distort mode

	public MediaPlayerCtrl player; // Reference to MediaPlayerCtrl script

	private bool touchPosicion;

	//Pantallas for de left and right eye
	public GameObject pantallaR; //Right eye
	public GameObject pantallaL; //Left eye

	private CanvasGroup controles; // Reference to control panel
	private GameObject panelAjustes; // Reference to Setting panel
	private GameObject resetCounter;
	private GameObject buffering;
	private GameObject panelSubtitulos; //Reference to subtitle panel

	//Sliders
	private Slider fov;
	private Slider lensCorrection;
	private Slider distance;
	private Slider distanceVertical;
	private Slider posicion;
	private Slider volumen;
	private Slider brillo;
	private Slider saturacion;
	private Slider contraste;
	private Slider resolution;

	//Texts
	private Text fovText;
	private Text distanceText;
	private Text distanceVerticalText;
	private Text lensCorrectionText;
	private Text volumenText;
	private Text brilloText;
	private Text saturacionText;
	private Text contrasteText;
	private Text resolutionText;

	private Text audioTrackText;
	private Text audioTrackDescription;
	private Text subtitleTrackText;
	private Text subtitleTrackDescription;

	private Text scaleText;
	private Text invertScaleText;

	private Text timeCurrent;
	private Text timeLeft;
	private Text fileName;
	private Text loopText;
	private Text projectionStatus;
	private Text rotateScreenStatus;

	//For subtitles
	private GameObject subtitulosL;
	private GameObject subtitulosR;
	private int currentAudioTrack = 1;
	private int currentSubtitleTrack = 1;

	//Buttons
	private Button switchView;
	private Button reset;
	private Button play;
	private Button pause;
	private Button settings;
	private Button settingsOk;
	private Button audioTrack;
	private Button subtitleTrack;
	private Button scale;
	private Button invertScale;
	private Button previousFile;
	private Button nextFile;
	private Button loop;
	private Button subtitleConfig;
	private Button distanceReset;
	private Button distanceVerticalReset;
	private Button lensDistortionReset;
	private Button projection; //For cameraCardboard-scene
	private Button rotateScreen; //For cameraCardboard-scene

	//Button status
	private bool switchViewStatus;

	//Time
	private int duracion;
	private TimeSpan t;
	private int tiempoActual;

	//Coroutine for autohide control panel
	private IEnumerator desaparecerControl;

	//Coroutine for the error message, kept so VideoReady stops the one that runs
	private IEnumerator error;

	//Set to true if we are in de "CameraCardboard" scene
	private bool cameraCardboard;

	//Default position of the left screen
	private Vector3 pantallaLPos;
	//Default position of the right screen
	private Vector3 pantallaRPos;

	//For scale
	private string[] scaleList = new string[]{"1:1","4:3","16:9","16:10","1.43:1","2.35:1","2.39:1"};
	private float[] scaleNumbers = new float[7];
	private bool invertedScale;
	private int currentScale;



	//For loopModes
	private string[] loopModes = new string[]{"NEXT","ON","OFF"};

	//For portrait and landscape mode
	private ScreenOrientation currentOrientation;

	//For screen rotation in the cameraCardboard-scene
	private int rotateDegrees;

	void Awake ()
	{
		pantallaL = GameObject.FindGameObjectWithTag("PantallaL");
		pantallaR = GameObject.FindGameObjectWithTag("PantallaR");
		cameraL = GameObject.FindGameObjectWithTag("CamaraL").GetComponent<Camera>();
		cameraR = GameObject.FindGameObjectWithTag("CamaraR").GetComponent<Camera>();

		//Buttons
		switchView = GameObject.Find("Canvas/PanelControles/SwitchView").GetComponent<Button>();
		reset = GameObject.Find("Canvas/PanelControles/Reset").GetComponent<Button>();
		play = GameObject.Find("Canvas/PanelControles/Play").GetComponent<Button>();
		pause = GameObject.Find("Canvas/PanelControles/Pausa").GetComponent<Button>();
		settings = GameObject.Find("Canvas/PanelControles/Settings").GetComponent<Button>();
		settingsOk = GameObject.Find("Canvas/PanelAjustes/SettingsOk").GetComponent<Button>();
		audioTrack = GameObject.Find("Canvas/PanelAjustes/AudioTrack").GetComponent<Button>();
		subtitleTrack = GameObject.Find("Canvas/PanelAjustes/SubtitleTrack").GetComponent<Button>();
		scale = GameObject.Find("Canvas/PanelAjustes/Scale").GetComponent<Button>();
		invertScale = GameObject.Find("Canvas/PanelAjustes/InvertScale").GetComponent<Button>();
		previousFile = GameObject.Find("Canvas/PanelControles/PreviousFile").GetComponent<Button>();
		nextFile = GameObject.Find("Canvas/PanelControles/NextFile").GetComponent<Button>();
		loop = GameObject.Find("Canvas/PanelAjustes/Loop").GetComponent<Button>();
		subtitleConfig = GameObject.Find("Canvas/PanelAjustes/SubtitleConfig").GetComponent<Button>();
		distanceReset = GameObject.Find("Canvas/PanelControles/Distance/DistanceReset").GetComponent<Button>();
		distanceVerticalReset = GameObject.Find("Canvas/PanelControles/DistanceVertical/DistanceVerticalReset").GetComponent<Button>();
		lensDistortionReset = GameObject.Find("Canvas/PanelControles/LensCorrection/LensCorrectionReset").GetComponent<Button>();

		//Sliders
		fov = GameObject.Find("Canvas/PanelControles/FOV").GetComponent<Slider>();
		lensCorrection = GameObject.Find("Canvas/PanelControles/LensCorrection").GetComponent<Slider>();
		distance = GameObject.Find("Canvas/PanelControles/Distance").GetComponent<Slider>();
		distanceVertical = GameObject.Find("Canvas/PanelControles/DistanceVertical").GetComponent<Slider>();
		posicion = GameObject.Find("Canvas/PanelControles/Posicion").GetComponent<Slider>();
		volumen = GameObject.Find("Canvas/PanelAjustes/Volumen").GetComponent<Slider>();
		brillo = GameObject.Find("Canvas/PanelAjustes/Brillo").GetComponent<Slider>();
		saturacion = GameObject.Find("Canvas/PanelAjustes/Saturacion").GetComponent<Slider>();
		contraste = GameObject.Find("Canvas/PanelAjustes/Contraste").GetComponent<Slider>();
		resolution = GameObject.Find("Canvas/PanelAjustes/Resolution").GetComponent<Slider>();

		//Slider texts
		fovText = GameObject.Find("Canvas/PanelControles/FOV/Handle Slide Area/Handle/FOVValue").GetComponent<Text>();
		distanceText = GameObject.Find("Canvas/PanelControles/Distance/Handle Slide Area/Handle/DistanceValue").GetComponent<Text>();
		distanceVerticalText = GameObject.Find("Canvas/PanelControles/DistanceVertical/Handle Slide Area/Handle/DistanceValue").GetComponent<Text>();
		lensCorrectionText = GameObject.Find ("Canvas/PanelControles/LensCorrection/Handle Slide Area/Handle/LensCorrectionValue").GetComponent<Text>();
		timeCurrent = GameObject.Find("Canvas/PanelControles/Posicion/TimeCurrent").GetComponent<Text>();
		timeLeft = GameObject.Find("Canvas/PanelControles/Posicion/TimeLeft").GetComponent<Text>();
		volumenText = GameObject.Find("Canvas/PanelAjustes/Volumen/Handle Slide Area/Handle/VolumenValue").GetComponent<Text>();
		brilloText = GameObject.Find("Canvas/PanelAjustes/Brillo/Handle Slide Area/Handle/BrilloValue").GetComponent<Text>();
		saturacionText = GameObject.Find("Canvas/PanelAjustes/Saturacion/Handle Slide Area/Handle/SaturacionValue").GetComponent<Text>();
		contrasteText = GameObject.Find("Canvas/PanelAjustes/Contraste/Handle Slide Area/Handle/ContrasteValue").GetComponent<Text>();
		resolutionText = GameObject.Find("Canvas/PanelAjustes/Resolution/Handle Slide Area/Handle/ResolutionValue").GetComponent<Text>();
		audioTrackText = GameObject.Find ("Canvas/PanelAjustes/AudioTrack/AudioTrackText").GetComponent<Text>();
		audioTrackDescription = GameObject.Find ("Canvas/PanelAjustes/AudioTrack/AudioTrackText/AudioTrackDescription").GetComponent<Text>();
		subtitleTrackText = GameObject.Find ("Canvas/PanelAjustes/SubtitleTrack/SubtitleTrackText").GetComponent<Text>();
		subtitleTrackDescription = GameObject.Find ("Canvas/PanelAjustes/SubtitleTrack/SubtitleTrackText/SubtitleTrackDescription").GetComponent<Text>();
		scaleText = GameObject.Find ("Canvas/PanelAjustes/Scale/ScaleText").GetComponent<Text>();
		invertScaleText = GameObject.Find ("Canvas/PanelAjustes/InvertScale/InvertScaleText").GetComponent<Text>();
		fileName = GameObject.Find("Canvas/PanelControles/Posicion/FileName").GetComponent<Text>();
		loopText = GameObject.Find ("Canvas/PanelAjustes/Loop/LoopText").GetComponent<Text>();

		//Subtitles
		subtitulosL = pantallaL.transform.GetChild(0).gameObject;
		subtitulosR = pantallaR.transform.GetChild(0).gameObject;

		//Panels
		controles = GameObject.Find("Canvas/PanelControles").GetComponent<CanvasGroup>();
		panelAjustes = GameObject.Find("Canvas/PanelAjustes");
		resetCounter = GameObject.Find("Canvas/ResetViewCounter");
		buffering = GameObject.Find("Canvas/Buffering");
		panelSubtitulos = GameObject.Find("Canvas/PanelSubtitulos");

		// The projection and rotate buttons exist only in this scene. Outside it the fields stay
		// null, and Click only compares against them when this scene is loaded.
		if(Application.loadedLevelName == "CameraCardboard")
		{
			projection = GameObject.Find("Canvas/PanelControles/Projection").GetComponent<Button>(); //For cameraCardboard-scene
			projectionStatus = GameObject.Find ("Canvas/PanelControles/Projection/ProjectionStatus").GetComponent<Text>();
			projection.onClick.AddListener(delegate{Click(projection);});

			rotateScreen = GameObject.Find("Canvas/PanelControles/RotateScreen").GetComponent<Button>(); //For cameraCardboard-scene
			rotateScreenStatus = GameObject.Find ("Canvas/PanelControles/RotateScreen/RotateScreenStatus").GetComponent<Text>();
			rotateScreen.onClick.AddListener(delegate{Click(rotateScreen);});
		}


	}

	void Start ()
	{
		Init();
	}

	public bool Init ()
	{

		player = FindObjectOfType<MediaPlayerCtrl>();

		// cameraCardboard is only assigned further down in this method, so on the first call this
		// subscription always runs.
		if(!cameraCardboard)
		{
			//  Set event manager
			player.OnReady += VideoReady;
			player.OnVideoErrorLite += VideoError;
		}

		//Hide panels, pointer and other things that only get displayed on certain scenes
		panelAjustes.SetActive(false);
		resetCounter.SetActive(false);
		panelSubtitulos.SetActive(false);
		// GameObject.Find only returns active objects. These must still be active when Init runs,
		// or the chained call throws.
		GameObject.Find("Pointer").SetActive(false);
		GameObject.Find("RCameraVR").GetComponent<Camera>().enabled = false;
		GameObject.Find("LCameraVR").GetComponent<Camera>().enabled = false;
		GameObject.Find("CanvasVR").SetActive(false);

		//Init orientation
		currentOrientation = ScreenOrientation.LandscapeLeft;

		// The saved default of 1 keeps lens correction on. Only an explicit 0 hides it, and never
		// in CameraCardboard.
		if(PlayerPrefs.GetInt("LensDistortion", 1) == 0 && Application.loadedLevelName != "CameraCardboard")
		{
			cameraL.gameObject.GetComponent<LensCorrection>().enabled = false;
			cameraR.gameObject.GetComponent<LensCorrection>().enabled = false;
			lensCorrection.gameObject.SetActive(false);
		}

		//"CameraCardboard" is a custom scene with some different buttons and settings
		if(Application.loadedLevelName == "CameraCardboard")
		{
			cameraCardboard = true;
			volumen.gameObject.SetActive(false);
			audioTrackText.transform.parent.gameObject.SetActive(false);
			subtitleTrackText.transform.parent.gameObject.SetActive(false);
			switchView.gameObject.SetActive(false);
			posicion.gameObject.SetActive(false);
			buffering.SetActive(false);
			resolution.gameObject.SetActive(false);
			pause.gameObject.SetActive(false);
			scale.gameObject.SetActive(false);
			loop.gameObject.SetActive(false);
			subtitleConfig.gameObject.SetActive(false);
			invertScale.gameObject.SetActive(false);
			distanceVertical.gameObject.SetActive(false);
		}

		//"NormalNoVR" is a custom scene with some different buttons and settings
		if(Application.loadedLevelName == "NormalNoVR")
		{
			reset.gameObject.SetActive(false);
			distance.gameObject.SetActive(false);
			distanceVertical.gameObject.SetActive(false);
			lensCorrection.gameObject.SetActive(false);
			cameraL.gameObject.GetComponent<LensCorrection>().enabled = false;
			cameraR.gameObject.GetComponent<LensCorrection>().enabled = false;
		}

		//Disable switchView button in mono scenes. This could be implemented in the future
		if(Application.loadedLevelName.Contains("Normal"))
		{
			switchView.gameObject.SetActive(false);
		}

		//Distortion mode requires some different scaling
		if(pantallaCurva)
		{
			distanceVertical.gameObject.SetActive(false);
			// Curved mode hides the vertical slider, so the horizontal one is resized to the given
			// width.
			distance.GetComponent<RectTransform>().sizeDelta = new Vector2(160,20);
			scale.gameObject.SetActive(false);
			invertScale.gameObject.SetActive(false);
		}







		//Initialize autohide coroutine
		desaparecerControl = DesaparecerControl();
		StartCoroutine(desaparecerControl);

		//Disable audiotrack and subtitletrack buttons. This could be implemented in the future
		audioTrackText.transform.parent.gameObject.SetActive(false);
		subtitleTrackText.transform.parent.gameObject.SetActive(false);

		resolution.gameObject.SetActive(false);
		subtitleConfig.gameObject.SetActive(false);

		//Save default screen positions		
		pantallaLPos = pantallaL.transform.localPosition;
		pantallaRPos = pantallaR.transform.localPosition;

		//Distance and distanceVertical sliders settings
		if(Application.loadedLevelName != "NormalNoVR")
		{
			distance.minValue = -0.14f;
			distance.maxValue = 0.14f;
			// Setting the value here fires no handler, because listeners are only added further
			// down. That is why the change is applied explicitly on the next line.
			distance.value = PlayerPrefs.GetFloat("Distance", 0);
			CambiarDistancia(distance.value);

			distanceVertical.minValue = -0.28f;
			distanceVertical.maxValue = 0.28f;
			distanceVertical.value = PlayerPrefs.GetFloat("DistanceVertical", 0);
			CambiarDistanciaVertical(distanceVertical.value);
		}

		//LensCorrection slider settings
		lensCorrection.minValue = -0.5f;
		lensCorrection.maxValue = 0.5f;
		lensCorrection.value = 0;
		CambiarLensCorrection(lensCorrection.value); //It defaults to disabled

		//FOV slider
		if(cameraCardboard)
		{
			fov.minValue = 10;
		}
		else
		{
			fov.minValue = 30;
		}

		fov.maxValue = 140;
		// Defaults to 80 degrees when no value was saved. The setter clamps the value to the min
		// and max just assigned.
		fov.value = PlayerPrefs.GetFloat("FOV", 80);
		CambiarFOV(fov.value);

		//Volument slider settings
		volumen.maxValue = 1f;
		volumen.minValue = 0;

		//Resolution slider settings
		resolution.maxValue = 1f;
		resolution.minValue = 0.1f;
		resolution.value = 1f;
		if(Application.loadedLevelName != "CameraCardboard")
		{
			CambiarResolucion(resolution.value); //It defaults to maximum
		}


		//Image Settings: If all settings are change all of them at once this affects performance, so sliders are only added if this setting is enable
		if(PlayerPrefs.GetInt("ImageSettings", 1) == 0)
		{
			saturacion.gameObject.SetActive(false);
			brillo.gameObject.SetActive(false);
			contraste.gameObject.SetActive(false);
		}
		else
		{
			saturacion.maxValue = 2f;
			saturacion.minValue = 0;
			saturacion.value = .5f;
			brillo.maxValue = 1f;
			brillo.minValue = 0;
			brillo.value = .5f;
			contraste.maxValue = 1f;
			contraste.minValue = 0;
			contraste.value = .5f;
			// Applies the default shader once, before the listeners exist. Later changes from any
			// of the three sliders all go through SBC.
			SBC(brillo.value);
			brillo.onValueChanged.AddListener(SBC);
			saturacion.onValueChanged.AddListener(SBC);
			contraste.onValueChanged.AddListener(SBC);
		}
			
		//Position 0 at start
		posicion.value = 0f;

		//Change values on sliders when this changes
		fovText.text = fov.value.ToString();
		lensCorrectionText.text = lensCorrection.value.ToString();

		//Sliders listeners
		fov.onValueChanged.AddListener(CambiarFOV); //FOV
		lensCorrection.onValueChanged.AddListener(CambiarLensCorrection); //LensCorrection
		distance.onValueChanged.AddListener(CambiarDistancia); //Distance
		distanceVertical.onValueChanged.AddListener(CambiarDistanciaVertical); //Distance Vertical
		posicion.onValueChanged.AddListener(CambiarPosicion); //Position
		volumen.onValueChanged.AddListener(CambiarVolumen); //Volumen
		resolution.onValueChanged.AddListener(CambiarResolucion); //Resolution

		//Button listeners
		pause.onClick.AddListener(delegate {Click(pause);});
		play.onClick.AddListener(delegate {Click(play);});
		settings.onClick.AddListener(delegate {Click(settings);});
		settingsOk.onClick.AddListener(delegate {Click(settingsOk);});
		switchView.onClick.AddListener(delegate {Click(switchView);});
		reset.onClick.AddListener(delegate {Click(reset);});
		audioTrack.onClick.AddListener(delegate {Click(audioTrack);});
		subtitleTrack.onClick.AddListener(delegate {Click(subtitleTrack);});
		scale.onClick.AddListener(delegate {Click(scale);});
		invertScale.onClick.AddListener(delegate {Click(invertScale);});
		previousFile.onClick.AddListener(delegate {Click(previousFile);});
		nextFile.onClick.AddListener(delegate {Click(nextFile);});
		loop.onClick.AddListener(delegate {Click(loop);});
		distanceReset.onClick.AddListener(delegate{Click(distanceReset);});
		distanceVerticalReset.onClick.AddListener(delegate{Click(distanceVerticalReset);});
		lensDistortionReset.onClick.AddListener(delegate{Click(lensDistortionReset);});

		//Set values from preferences saved in SelectMode
		fileName.text = Path.GetFileName(PlayerPrefs.GetString("SelectedFile", null));
		// LoopMode must be saved as 0, 1 or 2. Any other value is outside loopModes and throws.
		loopText.text = loopModes[PlayerPrefs.GetInt("LoopMode", 0)];

		//All done
		return true;
	}

	public void DragPosicion()
	{
		touchPosicion = true;
	}

	private void VideoReady()
	{
		//Stop buffering if player starts in error state then inmediatly jumps to ready state to stop buffering without message
		if(error != null) StopCoroutine(error);

		//Set the maxValue of our position slider to its duration
		posicion.maxValue = player.GetDuration();

		//Update volume
		volumen.value = player.GetVolume();

		//Foreach text component inside bufferign gameobject, change it to default text
		foreach(Text t in buffering.GetComponentsInChildren<Text>())
		{
			t.text = "BUFFERING...";
		}

		//Hide buffering overlay
		buffering.SetActive(false);

		//Reset resolution
		resolution.value = 1f;

		//Set ratios for scale settings
		if(!pantallaCurva)
		{
			float height = player.GetVideoHeight(); //Get video height
			float width = player.GetVideoWidth(); //Get video width
			// Entry 0 is the video's own height/width. For example, 1080 / 1920 gives 0.5625, so a
			// screen of width 2 gets height 1.125. The other entries are fixed height/width
			// ratios, e.g. 9/16 for "16:9".
			scaleNumbers[0] = height / width;
			scaleNumbers[1] = 3f / 4f;
			scaleNumbers[2] = 9f / 16f;
			scaleNumbers[3] = 10f / 16f;
			scaleNumbers[4] = 1 / 1.43f;
			scaleNumbers[5] = 1 / 2.35f;
			scaleNumbers[6] = 1 / 2.39f;
		}
		else
		{
			// With a curved screen only entry 0 is filled and the scale buttons are hidden in
			// Init, so indices 1 to 6 stay 0.
			scaleNumbers[0] = 1f;
		}

        
		// Set past the end on purpose. Click(scale) increments it to 101, which fails the range
		// check and wraps to 0, so every new video starts at its own native ratio. Any value of
		// scaleList.Length - 1 or more works.
		currentScale = 100; //Ensure click event starts at 0
		invertedScale = false;
		invertScaleText.text = "OFF";
		if(!pantallaCurva)
		{
			Click(scale); //Change scale
			// Click already wrote this text. It is repeated so the label matches currentScale even
			// if the scale branch changes.
			scaleText.text = scaleList[currentScale];
		}

		//Set texts
		fileName.text = Path.GetFileName(PlayerPrefs.GetString("SelectedFile", null));


	}

	private void VideoError(int code)
	{
		error = Error();
		StartCoroutine(error); // Start couroutine
	}

	IEnumerator Error()
	{

		fileName.text = Path.GetFileName(PlayerPrefs.GetString("SelectedFile", null));

		//Wait 1 second
		yield return new WaitForSeconds(1);

		//If player is still in error state after 1 second show error message
		if(player.m_CurrentState == MediaPlayerCtrl.MEDIAPLAYER_STATE.ERROR)
		{
			//Foreach text component inside bufferign gameobject, change it to default text
			foreach(Text t in buffering.GetComponentsInChildren<Text>())
			{
				t.text = "ERROR...\nTRY PLAYING IN FULL MODE";
			}

			//Make buffering overlay visible
			buffering.SetActive(true);
		}

	}



	IEnumerator DesaparecerControl()
	{
		yield return new WaitForSeconds(2);
		float currentTime = 0;


		while (controles.alpha > 0)
		{
			currentTime += Time.deltaTime;
			// After a 2-second wait the panel fades over 1 second. Lerp clamps at t = 1, so alpha
			// reaches exactly 0 and the loop ends.
			controles.alpha = Mathf.Lerp(1, 0, currentTime / 1);
			yield return new WaitForEndOfFrame();
		}
		controles.alpha = 0;
	}



	//Change volume
	public void CambiarVolumen(float value)
	{
		//The slider max value is always one, here its converted to 100%
		player.SetVolume(value);
		volumenText.text = (volumen.value*100).ToString("0") + "%";
	}

	public void CambiarResolucion(float value)
	{
		//The slider max value is always one, here its converted to 100%
		resolutionText.text = (resolution.value*100).ToString("0") + "%";
	}

	public void CambiarFOV(float value)
	{
		cameraL.fieldOfView = fov.value;
		cameraR.fieldOfView = fov.value;
		fovText.text = fov.value.ToString();
		PlayerPrefs.SetFloat("FOV", fov.value);
	}

	public void CambiarLensCorrection(float value)
	{
		cameraL.gameObject.GetComponent<LensCorrection>().strengthY = lensCorrection.value;
		cameraR.gameObject.GetComponent<LensCorrection>().strengthY = lensCorrection.value;
		cameraL.gameObject.GetComponent<LensCorrection>().strengthX = lensCorrection.value;
		cameraR.gameObject.GetComponent<LensCorrection>().strengthX = lensCorrection.value;

		//Show the value multiplied by 10
		lensCorrectionText.text = (lensCorrection.value*10).ToString("0.0");


		//If LensCorrection is smaller than 0.01 the value is so low it can't be seen
		//So if value is zero, it disables the component to get more performance out of the unit
		if (lensCorrection.value < 0.01f && lensCorrection.value > -0.01f && Application.loadedLevelName != "CameraCardboard")
		{
			cameraL.gameObject.GetComponent<LensCorrection>().enabled = false;
			cameraR.gameObject.GetComponent<LensCorrection>().enabled = false;
		}
		else
		{
			cameraL.gameObject.GetComponent<LensCorrection>().enabled = true;
			cameraR.gameObject.GetComponent<LensCorrection>().enabled = true;
		}
	}

	public void CambiarDistancia(float value)
	{
		//If distorted screen, change camera distance
		if(pantallaCurva)
		{

			if(switchViewStatus)
			{
				// With switched view the eyes see the opposite layers, so the camera offsets
				// change sign.
				cameraL.transform.position = -distance.value * cameraL.transform.right;
				cameraR.transform.position = -distance.value * -cameraR.transform.right;
			}
			else
			{
				cameraL.transform.position = distance.value * cameraL.transform.right;
				cameraR.transform.position = distance.value * -cameraR.transform.right;
			}
		}
		else //Move screens
		{
			// The offset is always applied to the saved base position, so repeated calls replace
			// the shift instead of adding to it.
			pantallaL.transform.localPosition = new Vector3(pantallaLPos.x - distance.value * pantallaL.transform.right.x,pantallaL.transform.localPosition.y, pantallaL.transform.localPosition.z);
			pantallaR.transform.localPosition = new Vector3(pantallaRPos.x + distance.value * pantallaR.transform.right.x,pantallaR.transform.localPosition.y, pantallaR.transform.localPosition.z);
		}

		//Change value on text to percentage max distance = 0,14f, so 0,14 = 100%
		distanceText.text = (distance.value * 714.2857142857142).ToString("0") + "%";

		PlayerPrefs.SetFloat("Distance", distance.value);
	}

	public void CambiarDistanciaVertical(float value)
	{
		if(!pantallaCurva)
		{
			//Move screens vertically
			pantallaL.transform.localPosition = new Vector3(pantallaL.transform.localPosition.x, pantallaLPos.y + distanceVertical.value * pantallaL.transform.up.y, pantallaL.transform.localPosition.z);
			pantallaR.transform.localPosition = new Vector3(pantallaR.transform.localPosition.x, pantallaRPos.y + distanceVertical.value * pantallaR.transform.up.y, pantallaR.transform.localPosition.z);
		}

		// 357.1428 is 100 / 0.28, the vertical slider maximum, so 0.14 shows as 50%.
		distanceVerticalText.text = (distanceVertical.value * 357.1428571428571).ToString("0") + "%";

		PlayerPrefs.SetFloat("DistanceVertical", distanceVertical.value);
	}


	public void CambiarPosicion(float value)
	{
		if(touchPosicion)
		{
			// The slider holds milliseconds; Convert.ToInt32 rounds to the nearest integer.
			player.SeekTo(Convert.ToInt32(posicion.value));
		}
	}

	public void SBC(float value)
	{
		brilloText.text = (brillo.value*100).ToString("0") + "%";

		// Saturation runs from 0 to 2, so it is scaled by 50 to make 2 read as 100%. The default
		// of 0.5 reads as 25%.
		saturacionText.text = (saturacion.value*50).ToString("0") + "%";

		contrasteText.text = (contraste.value*100).ToString("0") + "%";

		Shader s;

		//If settings are default set regular shader to avoid performance penalty
		if(saturacion.value == 0.5f && brillo.value == 0.5f && contraste.value == 0.5f && Application.loadedLevelName != "CameraCardboard")
		{
			s = Shader.Find("Cardboard/UnlitTexture");
			// sharedMaterial changes the material asset itself, so every renderer that uses this
			// material gets the new shader too.
			pantallaR.GetComponent<MeshRenderer>().sharedMaterial.shader = s;
			pantallaL.GetComponent<MeshRenderer>().sharedMaterial.shader = s;
		}
		else
		{
			if(Application.loadedLevelName != "CameraCardboard")
			{
			s = Shader.Find("Unlit/HSBC");
			}
			else
			{
			s = Shader.Find("Unlit/HSBCImagenes");
			}
			//If values are different, change to HSBC shader
			pantallaR.GetComponent<MeshRenderer>().sharedMaterial.shader = s;
			pantallaL.GetComponent<MeshRenderer>().sharedMaterial.shader = s;

			//Set new values
			pantallaR.GetComponent<Renderer>().sharedMaterial.SetVector("_HSBC", new Vector4(0,brillo.value,contraste.value,saturacion.value));
			pantallaL.GetComponent<Renderer>().sharedMaterial.SetVector("_HSBC", new Vector4(0,brillo.value,contraste.value,saturacion.value));
		}
	}

	// Update is called once per frame
	void Update ()
	{

		//Detect screen orientation change (device rotation) and inverts screens position
		if(Screen.orientation != currentOrientation && !Application.loadedLevelName.Contains("Static") && Application.loadedLevelName != "NormalNoVR")
		{
			currentOrientation = Screen.orientation;
			if(currentOrientation == ScreenOrientation.LandscapeRight)
			{
				// Turning the device to the other landscape side flips the image. Rotating both
				// screens 180 degrees around the origin compensates, and rotating back restores
				// them.
				pantallaL.transform.RotateAround(new Vector3(0,0,0), pantallaL.transform.up, -180f);
				pantallaR.transform.RotateAround(new Vector3(0,0,0), pantallaR.transform.up, -180f);
			}
			else
			{
				pantallaL.transform.RotateAround(new Vector3(0,0,0), pantallaL.transform.up, 180f);
				pantallaR.transform.RotateAround(new Vector3(0,0,0), pantallaR.transform.up, 180f);
			}
		}


		//Update time texts
		if(!cameraCardboard)
		{
			tiempoActual = player.m_iCurrentSeekPosition;
			t = TimeSpan.FromMilliseconds(tiempoActual); 
			timeCurrent.text = string.Format("{0:D2}:{1:D2}:{2:D2}",t.Hours,t.Minutes,t.Seconds);
			// Remaining time is duration minus current position. Both values are in milliseconds
			// and shown as hh:mm:ss.
			t = TimeSpan.FromMilliseconds(player.GetDuration()-tiempoActual); 
			timeLeft.text = string.Format("-{0:D2}:{1:D2}:{2:D2}",t.Hours,t.Minutes,t.Seconds);
		}

		//If user is not manipulating position, update slider accordingly to current time
		if(!touchPosicion)
		{
			// tiempoActual is only refreshed outside CameraCardboard, so there the slider keeps
			// its last value.
			posicion.value = tiempoActual;
		}

		//If mouse is down and just clicked stop autohide coroutine, so panel is visible while using it
		if(Input.GetKeyDown(KeyCode.Mouse0))
		{
			// Stopping needs the same IEnumerator instance that was started, which is why it is
			// kept in a field.
			StopCoroutine(desaparecerControl);
			controles.alpha = 1;
		}
		//If mouse button is down do the same
		if(Input.GetKey(KeyCode.Mouse0))
		{
			StopCoroutine(desaparecerControl);
			controles.alpha = 1;
		}
		//When mouse is up relaunch autohide corroutine
		if(Input.GetKeyUp(KeyCode.Mouse0))
		{
			controles.alpha = 1;
			// A finished or stopped enumerator cannot be restarted, so a fresh one is created on
			// every release.
			desaparecerControl = DesaparecerControl();
			StartCoroutine(desaparecerControl);
			// Seeking is enabled by DragPosicion and cleared on release, so only user drags call
			// SeekTo. The slider updates made in Update do not.
			touchPosicion = false;
		}

		// Escape will exit any mime scene
		if (Input.GetKeyUp(KeyCode.Escape))
		{
			if(!cameraCardboard)
			{
				player.UnLoad();
				Application.LoadLevel("SelectMode");
			}
		}

	}

	/// <summary>
	/// Each check is a separate if rather than an else chain, so one button press can only match
	/// its own branch.
	/// </summary>
	void Click(Button go)
	{
		//Toggle play and pause buttons
		if(go == pause)
		{
			player.Pause();
			play.gameObject.SetActive(true);
			pause.gameObject.SetActive(false);
		}
		if(go == play)
		{
			player.Play();
			play.gameObject.SetActive(false);
			pause.gameObject.SetActive(true);
		}

		//Toggle controls and settings panels
		if(go == settings)
		{
			// The control panel is made invisible while settings are open. The autohide coroutine
			// keeps managing it afterwards.
			controles.alpha = 0;
			settings.gameObject.SetActive(false);
			panelAjustes.SetActive(true);
		}
		if(go == settingsOk)
		{
			settings.gameObject.SetActive(true);
			panelAjustes.SetActive(false);
		}

		//Toggle SwitchView setting
		if(go == switchView)
		{
			if(switchViewStatus)
			{
				switchViewStatus = false;
				GameObject.Find("SwitchViewStatus").GetComponent<Text>().text = "OFF";
				// Layer 8 is drawn by the left camera and layer 9 by the right one. Switching view
				// swaps them between the eyes.
				cameraL.cullingMask = 1 << 8;
				cameraR.cullingMask = 1 << 9;
			}
			else
			{
				switchViewStatus = true;
				GameObject.Find("SwitchViewStatus").GetComponent<Text>().text = "ON";
				cameraL.cullingMask = 1 << 9;
				cameraR.cullingMask = 1 << 8;
			}
		}

		//Reset view button
		if(go == reset)
		{
			StartCoroutine(ResetCountdown());
		}


//change the scale // at the moment working with mono
		if(go == scale)
		{
			//Change array number
			currentScale++;
			//Check range
			if(currentScale < scaleList.Length)
			{
				//Change value of text
				scaleText.text = scaleList[currentScale];
				foreach(GameObject pantalla in player.pantallas)
				{
					if(!invertedScale)
					{
						// Height is always derived from the current x scale, never from the
						// current y. Repeated presses therefore replace the ratio instead of
						// compounding it. With x = 2 and 16:9, y becomes 2 * 0.5625 = 1.125.
						pantalla.transform.localScale = new Vector3(pantalla.transform.localScale.x, scaleNumbers[currentScale]*pantalla.transform.localScale.x, pantalla.transform.localScale.z);
					}
					else
					{
					// Inverted mode uses the reciprocal, for a video rotated a quarter turn. With
					// x = 2 and 16:9, y becomes 2 * 1.778 = 3.56.
					pantalla.transform.localScale = new Vector3(pantalla.transform.localScale.x, 1/scaleNumbers[currentScale]*pantalla.transform.localScale.x, pantalla.transform.localScale.z);
					}
				}
			}
			else
			{
				//Start from 0
				currentScale = 0;
				//Change value of text
				scaleText.text = scaleList[currentScale];
				//Change video aspect ratio
				foreach(GameObject pantalla in player.pantallas)
				{
					if(!invertedScale)
					{
						pantalla.transform.localScale = new Vector3(pantalla.transform.localScale.x, scaleNumbers[currentScale]*pantalla.transform.localScale.x, pantalla.transform.localScale.z);
					}
					else
					{
						pantalla.transform.localScale = new Vector3(pantalla.transform.localScale.x, 1/scaleNumbers[currentScale]*pantalla.transform.localScale.x, pantalla.transform.localScale.z);
					}
				}
			}
		}
//set the invert
		if(go == invertScale)
		{
			if(!invertedScale)
			{
				invertedScale = true;
				invertScaleText.text = "ON";

				foreach(GameObject pantalla in player.pantallas)
				{
					// Re-applies the currently selected ratio in inverted form, so toggling only
					// swaps between r*x and x/r and never stacks.
					pantalla.transform.localScale = new Vector3(pantalla.transform.localScale.x,  1/scaleNumbers[currentScale]*pantalla.transform.localScale.x, pantalla.transform.localScale.z);			
				}
			}
			else
			{
				invertedScale = false;
				invertScaleText.text = "OFF";

				foreach(GameObject pantalla in player.pantallas)
				{
					pantalla.transform.localScale = new Vector3(pantalla.transform.localScale.x, scaleNumbers[currentScale]*pantalla.transform.localScale.x, pantalla.transform.localScale.z);		
				}
			}
		}




		if(go == previousFile)
		{
			if(Application.loadedLevelName != "CameraCardboard")
			{
			player.PreviousFile();
			// Changing files starts playback, so the pause button is the one shown.
			play.gameObject.SetActive(false);
			pause.gameObject.SetActive(true);
			}
			else
			{
				player.gameObject.GetComponent<CameraCardboard>().PreviousFile();
			}
		}

		if(go == nextFile)
		{
			if(Application.loadedLevelName != "CameraCardboard")
			{
			player.NextFile();
			play.gameObject.SetActive(false);
			pause.gameObject.SetActive(true);
			}
			else
			{
				player.gameObject.GetComponent<CameraCardboard>().NextFile();
			}
		}

		if(go == loop)
		{
			//Change loop mode
			player.loopMode++;
			// Cycles 0, 1, 2, which matches the three loopModes entries used for the label.
			if(player.loopMode > 2)
			{
				player.loopMode = 0;
			}

			//Save the Setting
			PlayerPrefs.SetInt("LoopMode", player.loopMode);

			//Change Text
			loopText.text = loopModes[player.loopMode];
		}

		if(go == distanceReset)
		{
			distance.value = 0;
		}

		if(go == distanceVerticalReset)
		{
			distanceVertical.value = 0;
		}

		if(go == lensDistortionReset)
		{
			lensCorrection.value = 0;
		}


		//CameraCardboard exclusive buttons
		if(Application.loadedLevelName == "CameraCardboard")
		{
			if(go == projection)
			{
				player.gameObject.GetComponent<CameraCardboard>().projection++;
				player.gameObject.GetComponent<CameraCardboard>().ChangeProjection();
				// The index displayed is whatever CameraCardboard leaves in projection after
				// ChangeProjection.
				projectionStatus.text = player.gameObject.GetComponent<CameraCardboard>().projectionStatus[player.gameObject.GetComponent<CameraCardboard>().projection];
			}

			if(go == rotateScreen)
			{
				//Add 1
				rotateDegrees++;
				//If value is bigger than max, set it to minimum
				if(rotateDegrees > 3)
				{
					rotateDegrees = 0;
				}
				string[] rotDegreesText = new string[4];
				rotDegreesText[0] = "0º";
				rotDegreesText[1] = "90º";
				rotDegreesText[2] = "180º";
				rotDegreesText[3] = "270º";
				//Change values in all pantallas


				foreach(GameObject pantalla in player.gameObject.GetComponent<CameraCardboard>().pantallasL)
			{
				
				pantalla.transform.eulerAngles = new Vector3(pantalla.transform.eulerAngles.x, pantalla.transform.eulerAngles.y, pantalla.transform.eulerAngles.z + 90);


			}
				foreach(GameObject pantalla in player.gameObject.GetComponent<CameraCardboard>().pantallasR)
				{
					
					pantalla.transform.eulerAngles = new Vector3(pantalla.transform.eulerAngles.x,pantalla.transform.eulerAngles.y, pantalla.transform.eulerAngles.z + 90);
					
					
				}
				rotateScreenStatus.text = rotDegreesText[rotateDegrees];


			}

		}

	}

	IEnumerator ResetCountdown()
	{
		// Five-second countdown. "{0:0}" rounds, so 4.6 remaining shows as 5.
		float t = 5f;
		resetCounter.SetActive(true);
		//Countdown
		while (t > 0f)
		{
			//reduce time
			t -= Time.deltaTime;
			resetCounter.GetComponent<Text>().text = string.Format("{0:0}", t);
			yield return new WaitForEndOfFrame();
		}
		resetCounter.SetActive(false);

		//After countdown is ended

			Reset();
	}

	//Called on reset, corrects rotation
	public void Reset()
	{

		pantallaL.transform.rotation = cameraL.transform.parent.rotation;
		pantallaR.transform.rotation = cameraR.transform.parent.rotation;

		GameObject subtitulos = GameObject.Find("Subtitulos");
		if(subtitulos != null)
		{
			subtitulos.transform.rotation = cameraL.transform.parent.rotation;
		}

		if(!cameraCardboard)
		{
			if(!pantallaCurva)
			{
				//Move screen forward
				pantallaL.transform.position = cameraL.transform.parent.forward * 0.895f;
				pantallaR.transform.position = cameraR.transform.parent.forward * 0.895f;

				//Update positions in memory
				pantallaLPos = pantallaL.transform.localPosition;
				pantallaRPos = pantallaR.transform.localPosition;

				if(subtitulos != null)
				{
					subtitulos.transform.position = cameraL.transform.parent.forward * 0.795f;
				}

			}
			else
			{
				//Keep distance of a distorted screen
				pantallaL.transform.position = new Vector3(cameraL.transform.localPosition.x - distance.value, cameraL.transform.localPosition.y, cameraL.transform.localPosition.z);
				pantallaR.transform.position = new Vector3(cameraR.transform.localPosition.x - distance.value, cameraR.transform.localPosition.y, cameraR.transform.localPosition.z);
				if(Application.loadedLevelName == "VRVertical180")
				{
					// In VRVertical180 the curved screens are turned a quarter turn to opposite
					// sides.
					pantallaL.transform.Rotate(Vector3.up * 90,Space.Self);
					pantallaR.transform.Rotate(Vector3.up * 270,Space.Self);
				}

				//Move subtitles
				if(subtitulos != null)
				{
					subtitulos.transform.position = cameraL.transform.parent.forward * 0.25f;
				}
			}
		}
		
		
		//Move player back for cardboard
		if(cameraCardboard)
		{
			// In CameraCardboard each screen says whether it is curved, and is placed accordingly.
			foreach(GameObject go in player.gameObject.GetComponent<CameraCardboard>().pantallasL)
			{
				go.transform.rotation = cameraL.transform.parent.rotation;
				
				
				if(!go.GetComponent<Pantalla>().pantallaCurva)
				{
					//Move screen forward
					go.transform.position = cameraL.transform.parent.forward * 0.895f;

					//Update positions in memory
					pantallaLPos = go.transform.localPosition;
				}
				else
				{
					//Keep distance of a distorted screen
					go.transform.position = new Vector3(cameraL.transform.localPosition.x - distance.value, cameraL.transform.localPosition.y, cameraL.transform.localPosition.z);
					go.transform.Rotate(Vector3.up * 0,Space.Self);
				}
				


			}
			
			foreach(GameObject go in player.gameObject.GetComponent<CameraCardboard>().pantallasR)
			{
				go.transform.rotation = cameraR.transform.parent.rotation;
				
				
				if(!go.GetComponent<Pantalla>().pantallaCurva)
				{
					//Move screen forward
					go.transform.position = cameraR.transform.parent.forward * 0.895f;
					
					//Update positions in memory
					pantallaRPos = go.transform.localPosition;
				}
				else
				{
					//Keep distance of a distorted screen
					go.transform.position = new Vector3(cameraR.transform.localPosition.x - distance.value, cameraR.transform.localPosition.y, cameraR.transform.localPosition.z);
					go.transform.Rotate(Vector3.up * 0,Space.Self);
					
					player.GetComponent<CameraCardboard>().SetBorders(true);
				}
			}
		}






		//Reset distances
		CambiarDistancia(distance.value);
		CambiarDistanciaVertical(distanceVertical.value);
	}
}
