// Stand-in for the Android Java classes the scripts reach through AndroidJavaObject: Intent, UnityPlayer, Activity.
using System.Collections.Generic;

namespace android.content
{
	public class Intent
	{
		public static readonly string ACTION_SEND = "android.intent.action.SEND";
		public static readonly string ACTION_CHOOSER = "android.intent.action.CHOOSER";
		public static readonly string EXTRA_SUBJECT = "android.intent.extra.SUBJECT";
		public static readonly string EXTRA_TEXT = "android.intent.extra.TEXT";
		public static readonly string EXTRA_INTENT = "android.intent.extra.INTENT";
		public static readonly string EXTRA_TITLE = "android.intent.extra.TITLE";

		public string action;
		public string type;
		public Dictionary<string, object> extras = new Dictionary<string, object>();

		public Intent setAction(string action) { this.action = action; return this; }
		public Intent setType(string type) { this.type = type; return this; }
		public Intent putExtra(string name, object value) { extras[name] = value; return this; }

		public static Intent createChooser(Intent target, string title)
		{
			return new Intent().setAction(ACTION_CHOOSER).putExtra(EXTRA_INTENT, target).putExtra(EXTRA_TITLE, title);
		}
	}
}

namespace android.app
{
	public class Activity
	{
		// Intents started by the app, in order (the phone would open them, e.g. the share chooser).
		public List<android.content.Intent> started = new List<android.content.Intent>();

		/// <summary>
		/// Unlike Android, which throws ActivityNotFoundException when no activity can handle the
		/// intent, this stub accepts any intent and launches nothing.
		/// </summary>
		public void startActivity(android.content.Intent intent) { started.Add(intent); }
	}
}

namespace com.unity3d.player
{
	public class UnityPlayer
	{
		public static android.app.Activity currentActivity = new android.app.Activity();
	}
}
