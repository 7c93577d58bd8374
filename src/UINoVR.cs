/*
 * Controls video playback in a split-screen view. Start sets slider ranges and adds listeners: fov
 * sets the right screen's Y rotation, distance sets its local X, and posicion seeks the player. A
 * coroutine then sets the seek range from the media duration after one second. Each frame, a mouse
 * press shows the controls, cancels any pending fade, and raycasts against the UI layer. The hit
 * object's name then decides the action: changing both cameras' field of view, shifting them along
 * X, or pausing and playing. Releasing the button starts a fade that hides the controls again.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class UINoVR : MonoBehaviour {
    public GameObject go;
    private RaycastHit hit;
    private Ray ray;
    public LayerMask layerUI;
    public Camera camera;
    public Camera cameraL, cameraR;
	public MediaPlayerCtrl player;

    public Slider fov, distance, posicion;

    public GameObject pantallaR, pantallaL;

    public CanvasGroup controles;

    int duracion;

    Coroutine desaparecer;

    // Use this for initialization
    void Start () {
        // Values are set before the listeners are added, so these defaults do not rotate the
        // screen or seek the player at start.
        fov.minValue = 140;
        fov.maxValue = 220;
        fov.value = 180;

        distance.minValue = -0.5f;
        distance.maxValue = 0.5f;
        distance.value = 0.2f;

        posicion.value = 0;

        fov.onValueChanged.AddListener(delegate {CambiarFOV( fov.value); });
        distance.onValueChanged.AddListener(delegate { CambiarDistancia(distance.value); });
        posicion.onValueChanged.AddListener(delegate { CambiarPosicion(posicion.value); });
        StartCoroutine(Duration());
    }
	IEnumerator Duration()
    {
        yield return new WaitForSeconds(1);
        // Read after a one-second delay; until then posicion keeps the maximum set in the
        // Inspector.
        posicion.maxValue = player.GetDuration();
    }
    IEnumerator DesaparecerControl()
    {
        yield return new WaitForSeconds(2);
        float currentTime = 0;
        while(controles.alpha > 0)
        {
            currentTime += Time.deltaTime;
            // Fades over one second after the two-second wait: at 0.5 s elapsed, Lerp(1,0,0.5)
            // gives alpha 0.5. Lerp clamps at 0, which ends the loop.
            controles.alpha = Mathf.Lerp(1, 0, currentTime / 1);
            yield return new WaitForEndOfFrame();
        }
        controles.alpha = 0;
    }
    public void CambiarFOV(float value)
    {
        // The slider value is used directly as the Y angle in degrees, so the 140–220 range swings
        // the screen 40 degrees either side of 180.
        pantallaR.transform.localEulerAngles = new Vector3(pantallaR.transform.localEulerAngles.x, fov.value,pantallaR.transform.localEulerAngles.z);
    }
    public void CambiarDistancia(float value)
    {
        pantallaR.transform.localPosition = new Vector3(distance.value, pantallaR.transform.localPosition.y, pantallaR.transform.localPosition.z);
    }
    public void CambiarPosicion(float value)
    {
        // Convert.ToInt32 rounds to the nearest integer, with ties going to even, so 12.5 seeks to
        // 12 and 13.5 to 14.
        player.SeekTo(System.Convert.ToInt32(posicion.value));
    }
    // Update is called once per frame
    void Update () {
        if (Input.GetKeyDown(KeyCode.Mouse0))
        {
            if (desaparecer != null)
            {
                StopCoroutine(desaparecer);
            }
            controles.alpha = 1;
            ray = camera.ScreenPointToRay(Input.mousePosition);
            if (Physics.Raycast(ray.origin, ray.direction, out hit, 1000, layerUI))
            {
                go = hit.collider.gameObject;
                Click(go);
            }
        }
        if (Input.GetKeyUp(KeyCode.Mouse0))
        {
            desaparecer = StartCoroutine(DesaparecerControl());
        }
    }

    private void Click(GameObject go)
    {
        if(go.name == "Up")
        {
            cameraL.fieldOfView++;
            cameraR.fieldOfView++;
        }
        if (go.name == "Down")
        {
            cameraL.fieldOfView--;
            cameraR.fieldOfView--;
        }
        if (go.name == "Left")
        {
            // Moves the two cameras 0.01 each in opposite directions along local X, changing their
            // separation by 0.02; Right reverses this.
            cameraL.transform.localPosition += Vector3.right*0.01f;
            cameraR.transform.localPosition -= Vector3.right * 0.01f;
        }
        if (go.name == "Right")
        {
            cameraL.transform.localPosition -= Vector3.right * 0.01f;
            cameraR.transform.localPosition += Vector3.right * 0.01f;
        }
        if (go.name == "Pausa")
        {
            player.Pause();
        }
        if (go.name == "Play")
        {
            player.Play();
        }
    }
}
