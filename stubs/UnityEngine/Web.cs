// Stand-in for Unity's WWW download and its Android bridge (AndroidJavaObject, AndroidJavaClass).
using System;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Text;

namespace UnityEngine
{
	/// <summary>Fetched at construction: http(s) with HttpClient, file:// from disk.</summary>
	public class WWW : YieldInstruction, IDisposable
	{
		static readonly HttpClient client = new HttpClient();
		public byte[] bytes { get; private set; } = new byte[0];
		public string error { get; }

		public WWW(string url)
		{
			try
			{
				if (url.StartsWith("file:", StringComparison.OrdinalIgnoreCase))
					bytes = File.ReadAllBytes(new Uri(url).LocalPath);
				else
				{
					// Blocks until the whole response is in, so the download is done when the
					// constructor returns; Unity's WWW fetches in the background and must be
					// yielded on or polled before bytes and error are ready.
					HttpResponseMessage response = client.GetAsync(url).Result;
					if (response.IsSuccessStatusCode) bytes = response.Content.ReadAsByteArrayAsync().Result;
					else error = (int)response.StatusCode + " " + response.ReasonPhrase;
				}
			}
			catch (Exception e)
			{
				error = (e.InnerException ?? e).Message;
			}
		}

		public string text => Encoding.UTF8.GetString(bytes);

		/// <summary>Releases the downloaded data.</summary>
		public void Dispose() { bytes = new byte[0]; }

		public Texture2D texture
		{
			get
			{
				var t = new Texture2D(8, 8);
				t.LoadImage(bytes);
				return t;
			}
		}
	}

	/// <summary>The Java class is the C# class of the same full name in the stand-ins; members are reached by name.</summary>
	public class AndroidJavaObject : IDisposable
	{
		internal object instance;
		internal Type type;

		internal AndroidJavaObject() { }

		public AndroidJavaObject(string className, params object[] args)
		{
			type = Resolve(className);
			instance = Activator.CreateInstance(type, args.Select(Unwrap).ToArray());
		}

		internal static Type Resolve(string className) => typeof(AndroidJavaObject).Assembly.GetType(className) ?? throw new Exception("Java class not found: " + className);

		static object Unwrap(object a) => a is AndroidJavaObject j ? j.instance : a;

		static object Wrap<T>(object result) => typeof(T) == typeof(AndroidJavaObject) && result != null ? new AndroidJavaObject { instance = result, type = result.GetType() } : result;

		protected object Invoke(string methodName, bool isStatic, object[] args)
		{
			MethodInfo m = type.GetMethods(BindingFlags.Public | (isStatic ? BindingFlags.Static : BindingFlags.Instance))
				.FirstOrDefault(x => x.Name == methodName && x.GetParameters().Length == args.Length) ?? throw new Exception("Java method not found: " + methodName);
			object[] values = args.Select(Unwrap).Zip(m.GetParameters(), (a, p) => a == null || p.ParameterType.IsInstanceOfType(a) ? a : Convert.ChangeType(a, p.ParameterType)).ToArray();
			// Rethrows the called method's own exception, while Unity's AndroidJavaObject reports
			// a Java exception as an AndroidJavaException.
			try { return m.Invoke(isStatic ? null : instance, values); }
			catch (TargetInvocationException e) { throw e.InnerException; }
		}

		public void Call(string methodName, params object[] args) { Invoke(methodName, false, args); }
		public T Call<T>(string methodName, params object[] args) => (T)Wrap<T>(Invoke(methodName, false, args));
		public T CallStatic<T>(string methodName, params object[] args) => (T)Wrap<T>(Invoke(methodName, true, args));

		/// <summary>Releases the reference to the Java object; it is not called after this.</summary>
		public void Dispose() { instance = null; }

		public T GetStatic<T>(string fieldName)
		{
			FieldInfo f = type.GetField(fieldName, BindingFlags.Public | BindingFlags.Static);
			return (T)Wrap<T>(f != null ? f.GetValue(null) : type.GetProperty(fieldName, BindingFlags.Public | BindingFlags.Static).GetValue(null));
		}
	}

	public class AndroidJavaClass : AndroidJavaObject
	{
		public AndroidJavaClass(string className) { type = Resolve(className); }
	}
}
