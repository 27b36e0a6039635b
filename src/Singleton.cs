/*
 * Keeps one instance per derived type: the first to wake is stored and survives scene loads, while
 * later copies destroy themselves before UponAwake.
 */
using UnityEngine;

public abstract class Singleton<T> : SingletonBase<T> where T : Singleton<T>
{
	public void Awake()
	{
		if (!applicationQuit)
		{
			lock (Lock)
			{
				if (instance == null)
				{
					instance = (T)this;
				}
				else if (instance != this)
				{
					Destroy(gameObject);
					return;
				}
				DontDestroyOnLoad(gameObject);
			}
		}

		UponAwake();
	}

	public void OnDestroy()
	{
		// After the stored instance is destroyed, later Awake calls skip registration but still
		// run UponAwake.
		if (instance == this)
		{
			applicationQuit = true;
		}

		UponDestroy();
	}

	protected abstract void UponAwake();

	protected abstract void UponDestroy();
}

public abstract class SingletonBase<T> : MonoBehaviour where T : MonoBehaviour
{
	/// <summary>
	/// Generic statics are separate per T, so each derived type has its own instance.
	/// </summary>
	protected static T instance;
	protected static object Lock = new object();
	protected static bool applicationQuit = false;

	public static T Instance { get { return instance; } }
	public static bool Null { get { return Instance == null; } }
}
