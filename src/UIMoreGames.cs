/*
 * Builds a cross-promotion screen at runtime. Start finds the camera, the API object, a template
 * tile and its container, then runs a coroutine that downloads a semicolon-separated list. For
 * each entry, it clones the template into the container, names the clone after the entry's first
 * field, and sets its image from an icon downloaded from the second field. Entries whose first
 * field equals this game's bundleID are skipped. Each frame, a mouse press is raycast from the
 * camera against the layer mask, and the hit object's name decides between going back, opening the
 * social page, or, for tiles under the container, opening the store page for that ID.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class UIMoreGames : MonoBehaviour
{
    public GameObject go;
    private RaycastHit hit;
    private Ray ray;
    public LayerMask layer;
    private Camera camera;
    public AudioSource sonidoClick;
    public string[] games;
    GameObject api;
    string thisGame;
    GameObject crossPromotionGame;
    GameObject crossPromotion;
    public string listUrl = "http://203.0.113.10/gp/cross.txt";

    void Start()
    {
        camera = GameObject.Find("Camera").GetComponent<Camera>();
        api = GameObject.Find("API");
        thisGame = api.GetComponent<GoogleAnalytics>().bundleID;
        crossPromotionGame = GameObject.Find("CrossPromotionGame");
        crossPromotion = GameObject.Find("CrossPromotion");
        StartCoroutine(DownloadGames());
    }

    void Update()
    {
        if (Input.GetKeyDown(KeyCode.Mouse0))
        {
            ray = camera.ScreenPointToRay(Input.mousePosition);
            if (Physics.Raycast(ray.origin, ray.direction, out hit, 1000, layer))
            {
                go = hit.collider.gameObject;
                Click();
                sonidoClick.Play();
            }
        }
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            Application.LoadLevel("MainMenu");
        }
    }
    private void Click()
    {
        if(go.name == "Back")
        {
            Application.LoadLevel("MainMenu");
        }
        if(go.name == "Facebook")
        {
            Application.OpenURL("https://www.facebook.com/ExampleStudio/");
        }
        if(go.transform.parent.gameObject == crossPromotion)
        {
            // The tile's name is the ID from the downloaded list, which becomes the store page
            // identifier.
            Application.OpenURL("market://details?id=" + go.name);
        }
    }
    IEnumerator DownloadGames()
    {
        WWW www = new WWW(listUrl);
        yield return www;
        // Newlines are removed before splitting, so "a,urlA;\nb,urlB;" becomes ["a,urlA",
        // "b,urlB", ""], and the trailing empty entry is dropped by the length check below.
        games = www.text.Replace("\n", string.Empty).Split(';');
        www.Dispose();
        foreach(string game in games)
        {
            string[] currentString = game.Split(',');
            if (currentString.Length < 2)
            {
                continue;
            }
            string currentGameName = currentString[0];
            if(currentGameName != thisGame)
            {
                GameObject currentGame = Instantiate(crossPromotionGame);
                currentGame.transform.SetParent(crossPromotion.transform, false);
                currentGame.name = currentGameName;
                WWW wwwTexture = new WWW(currentString[1]);
                // Icons download one at a time, so tiles are filled in list order and each clone
                // waits for its icon before the next entry is read.
                yield return wwwTexture;
                // The sprite covers the whole downloaded image, whatever its size.
                Texture2D icon = wwwTexture.texture;
                currentGame.GetComponent<Image>().sprite = Sprite.Create(icon, new Rect(0, 0, icon.width, icon.height), new Vector2(.5f, .5f));
                wwwTexture.Dispose();
            }
        }
        // The template is destroyed only after the loop, because Instantiate needs it for every
        // clone.
        Destroy(crossPromotionGame);
    }
}
