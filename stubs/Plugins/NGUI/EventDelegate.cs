// Stand-in for NGUI: EventDelegate, a callback kept in the delegate lists of buttons, inputs, sliders, toggles and tweens; like NGUI's, one calling a script's method keeps the script and the method's name, so a copied prefab's delegate calls the copy.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

[Serializable]
public class EventDelegate
{
	public delegate void Callback();

	MonoBehaviour mTarget;
	string mMethodName;
	[NonSerialized] Callback mCallback;

	public EventDelegate(Callback call)
	{
		mCallback = call;
		mTarget = call != null ? call.Target as MonoBehaviour : null;
		mMethodName = (object)mTarget != null ? call.Method.Name : null;
	}

	// A copy made by Instantiate has the (remapped) target and the method's name only.
	Callback Call
	{
		get
		{
			if (mCallback == null && (object)mTarget != null)
			{
				for (Type t = mTarget.GetType(); t != null && mCallback == null; t = t.BaseType)
				{
					MethodInfo method = t.GetMethod(mMethodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
					if (method != null)
						mCallback = (Callback)Delegate.CreateDelegate(typeof(Callback), mTarget, method);
				}
			}
			return mCallback;
		}
	}

	public void Execute()
	{
		Callback call = Call;
		if (call != null)
			call();
	}

	// Runs every delegate of the list; a callback may change the list while it runs.
	internal static void Execute(List<EventDelegate> list)
	{
		if (list == null)
			return;
		foreach (EventDelegate del in list.ToArray())
			if (del != null)
				del.Execute();
	}

	public static void Set(List<EventDelegate> list, Callback callback)
	{
		list.Clear();
		list.Add(new EventDelegate(callback));
	}

	public static void Add(List<EventDelegate> list, Callback callback)
	{
		foreach (EventDelegate del in list)
			if (del != null && Equals(del.Call, callback))
				return;
		list.Add(new EventDelegate(callback));
	}

	public static bool Remove(List<EventDelegate> list, Callback callback)
	{
		return list.RemoveAll(del => del != null && Equals(del.Call, callback)) > 0;
	}
}
