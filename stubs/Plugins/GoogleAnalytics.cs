// Stand-in for the analytics plugin's component: it only holds the app's bundle id and tracks nothing.
public class GoogleAnalytics : UnityEngine.MonoBehaviour
{
	public string bundleID;
}
