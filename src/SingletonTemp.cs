/*
 * A scene-bound variant: each Awake overwrites the instance, with no duplicate check or
 * persistence, and any destroy sets applicationQuit.
 */
using UnityEngine;

public abstract class SingletonTemp<T> : SingletonBase<T> where T : SingletonTemp<T>
{
	public void Awake()
	{
		instance = (T)this;

		UponAwake();
	}

	public void OnDestroy()
	{
		applicationQuit = true;

		UponDestroy();
	}

	protected abstract void UponAwake();

	protected abstract void UponDestroy();
}
