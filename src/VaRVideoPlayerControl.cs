/*
 * Connects a VaRVideoPlayer on the same GameObject to the scene. Start registers Resize for
 * OnReadyFull before calling Init, and hides the subtitle objects until the player reports
 * subtitles ready. Update renders while ready, and LateUpdate copies the video and subtitle
 * textures onto the materials.
 */
using System.Collections;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.VR;

public class VaRVideoPlayerControl : MonoBehaviour
{
	public VaRVideoPlayer mediaPlayer;
	public List<GameObject> pantallas = new List<GameObject>();
	public GameObject[] subtitulosGO;

	public Material subtitulos;
	private Material material;
	// Use this for initialization
	void Awake()
	{
	}

	void Start ()
	{
		material = gameObject.GetComponent<MeshRenderer>().sharedMaterial;
		mediaPlayer = gameObject.GetComponent<VaRVideoPlayer>();
		mediaPlayer.ready = false;
		// Subscribed before Init so the first load's ready event reaches Resize.
		mediaPlayer.OnReadyFull += Resize;
		mediaPlayer.Init();
		IniciarSubtitulos();
	}
	
	// Update is called once per frame
	void Update ()
	{
	    if (mediaPlayer.ready)
	    {
	        mediaPlayer.Render();
	    }
	}

    private void LateUpdate()
    {
        if (mediaPlayer.renderFrame)
        {
            material.mainTexture = mediaPlayer.m_Texture;
            subtitulos.mainTexture = mediaPlayer.m_SubtitleTexture;
        }
    }

    public void IniciarSubtitulos()
	{
		foreach (var go in subtitulosGO)
		{
			go.SetActive(false);
		}
		StartCoroutine(SubtitlesReady());
	}

	private IEnumerator SubtitlesReady()
	{
		while (!mediaPlayer.SubtitlesReady())
		{
			yield return new WaitForEndOfFrame();
		}
		foreach (var go in subtitulosGO)
			go.SetActive(true);
	}

	public void Resize()
	{
		// Uses the width and height Empezar stored just after Play.
		float x = ((float)mediaPlayer.height / (float)mediaPlayer.width);

		for (int i = 0; i < pantallas.Count; i++)
		{
			if (!pantallas[i].GetComponent<Pantalla>().pantallaCurva)
			{
				pantallas[i].transform.localScale = new Vector3(pantallas[i].transform.localScale.x, pantallas[i].transform.localScale.x * x, pantallas[i].transform.localScale.z);
				
			}
		}
		if (GameObject.Find("SubtitulosD"))
			GameObject.Find("SubtitulosD").transform.localPosition = new Vector3(0.0f, 1 - (x * 200) - 25, -1.0f);
		if(GameObject.Find("SubtitulosI"))
			GameObject.Find("SubtitulosI").transform.localPosition = new Vector3(0.0f, 1 - (x * 200) - 25, -1.0f);
	}
}
