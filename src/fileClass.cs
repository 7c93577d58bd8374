/*
 * encodingClass holds a text encoding, and fileClass turns a file-list button into a forwarder. On
 * click it passes its own GameObject to the Canvas's FileBrowser, or to FileBrowserSubtitles when
 * there is none.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Xml.Serialization;

public class encodingClass : MonoBehaviour
{
    public System.Text.Encoding encoding;
}

public class fileClass : MonoBehaviour
{
    public Text label;
    public string path;

    Button button;

    // Use this for initialization
    void Start()
    {
        button = gameObject.GetComponent<Button>();
        // Registered once in Start.
        button.onClick.AddListener(() => { Click(); });
    }

    private void Click()
    {
        if(GameObject.Find("Canvas").GetComponent<FileBrowser>() != null)
            GameObject.Find("Canvas").GetComponent<FileBrowser>().Click(this.gameObject);
        else
            GameObject.Find("Canvas").GetComponent<FileBrowserSubtitles>().Click(this.gameObject);


    }
}
