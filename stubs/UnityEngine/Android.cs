// A stand-in for the Unity engine, written for this project: Android Java calls (a plain object that does nothing).
using System;

namespace UnityEngine
{
	/// <summary>A Java object. Nothing runs: fields read as a new stand-in object (or the default value).</summary>
	public class AndroidJavaObject
	{
		public AndroidJavaObject(string className, params object[] args)
		{
		}

		/// <summary>The value of a static field: a stand-in object for Java object types, else the default.</summary>
		public FieldType GetStatic<FieldType>(string fieldName)
		{
			if (typeof(FieldType) == typeof(AndroidJavaClass))
				return (FieldType)(object)new AndroidJavaClass(fieldName);
			if (typeof(FieldType) == typeof(AndroidJavaObject))
				return (FieldType)(object)new AndroidJavaObject(fieldName);
			return default(FieldType);
		}
	}

	/// <summary>A Java class.</summary>
	public class AndroidJavaClass : AndroidJavaObject
	{
		public AndroidJavaClass(string className)
			: base(className)
		{
		}
	}
}
