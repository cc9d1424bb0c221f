/*
 * Defines small data holders: a mutable float pair, and a serializable list wrapper whose indexer
 * reads and writes its inner list, plus subclasses that fix the element type.
 */
using System.Collections.Generic;
using UnityEngine;
using System;

public class Pair
{
	public float first;
	public float second;

	public Pair(float _first, float _second)
	{
		first = _first;
		second = _second;
	}
}

[System.Serializable]
public class ListWrapper<T>
{
	public List<T> list;
	public string description;
	public bool skipThis;

	public ListWrapper()
	{
		list = new List<T>();
	}

	/// <summary>
	/// Out-of-range keys throw, as List does.
	/// </summary>
	public T this[int key]
	{
		get
		{
			return list[key];
		}
		set
		{
			list[key] = value;
		}
	}
}

[System.Serializable]
public class TupleListWrapper : ListWrapper<Tuple>
{
}

[System.Serializable]
public class TutorialInstructionsWrapper : ListWrapper<ButtonScript.TutorialInstructions>
{
}
