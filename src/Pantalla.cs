using UnityEngine;

// A screen quad; a curved one keeps its shape when the image's aspect is applied.
public class Pantalla : MonoBehaviour
{
	public bool pantallaCurva;
}
