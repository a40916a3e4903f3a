// Part of the plain stand-in for the Unity engine (not Unity's code): enums and attributes, with Unity's values.
using System;

namespace UnityEngine
{
	[Flags]
	public enum HideFlags
	{
		None = 0,
		HideInHierarchy = 1,
		HideInInspector = 2,
		NotEditable = 8,
		DontSave = 52,
		HideAndDontSave = 61
	}

	public enum SendMessageOptions { RequireReceiver = 0, DontRequireReceiver = 1 }

	public enum PrimitiveType { Sphere = 0, Capsule = 1, Cylinder = 2, Cube = 3, Plane = 4, Quad = 5 }

	public enum TextureFormat { RGB24 = 3, RGBA32 = 4 }

	public enum LogType { Error = 0, Assert = 1, Warning = 2, Log = 3, Exception = 4 }

	public enum QueueMode { CompleteOthers = 0, PlayNow = 2 }

	public enum RigidbodyConstraints { None = 0, FreezeAll = 126 }

	public enum RigidbodyInterpolation { None = 0, Interpolate = 1, Extrapolate = 2 }

	[AttributeUsage(AttributeTargets.Field)]
	public sealed class HideInInspectorAttribute : Attribute
	{
	}
}
