// Stand-in for the Unity engine (UnityEngine): the Android Java bridge. There is no Java VM here: calls log and return the type's default (a placeholder AndroidJavaObject where one is asked for).
namespace UnityEngine
{
	public class AndroidJavaObject
	{
		protected readonly string m_class_name;

		public AndroidJavaObject(string className, params object[] args) { m_class_name = className; }

		public void Call(string methodName, params object[] args) { Debug.Log("Java (no VM): " + m_class_name + "." + methodName + "()"); }
		public T Call<T>(string methodName, params object[] args) { Call(methodName, args); return default(T); }
		public void CallStatic(string methodName, params object[] args) { Debug.Log("Java (no VM): static " + m_class_name + "." + methodName + "()"); }

		// A returned Java object is a non-null placeholder, so the caller's later calls only log.
		public T CallStatic<T>(string methodName, params object[] args) { CallStatic(methodName, args); return placeholder<T>(methodName); }
		public T GetStatic<T>(string fieldName) { Debug.Log("Java (no VM): static " + m_class_name + "." + fieldName); return placeholder<T>(fieldName); }

		static T placeholder<T>(string name)
		{
			if (typeof(T) == typeof(AndroidJavaObject)) return (T)(object)new AndroidJavaObject(name);
			return default(T);
		}
	}

	public class AndroidJavaClass : AndroidJavaObject
	{
		public AndroidJavaClass(string className) : base(className) { }
	}

	public static class JavaVM
	{
		public static int AttachCurrentThread() { return 0; }
	}
}
