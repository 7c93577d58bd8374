// Stand-in for the lens correction camera image effect; drawing it is the renderer's work, so it only keeps its settings.
public class LensCorrection : UnityEngine.Behaviour
{
	public float strengthX;
	public float strengthY;
}
