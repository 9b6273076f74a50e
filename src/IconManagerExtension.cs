/*
 * Extension methods that let code call the GizmoIconUtility icon functions directly on a
 * GameObject, such as gameObject.SetIcon(icon).
 */
using UnityEngine;

public static class IconManagerExtension
{
	public static void SetIcon(this GameObject gObj, GizmoIconUtility.LabelIcon icon)
	{
		// Choosing None removes any existing icon instead of setting one. The Icon overload below
		// works the same way.
		if (icon == GizmoIconUtility.LabelIcon.None)
		{
			GizmoIconUtility.RemoveIcon(gObj);
		}
		else
		{
			GizmoIconUtility.SetIcon(gObj, icon);
		}
	}
	
	public static void SetIcon(this GameObject gObj, GizmoIconUtility.Icon icon)
	{
		if (icon == GizmoIconUtility.Icon.None)
		{
			GizmoIconUtility.RemoveIcon(gObj);
		}
		else
		{
			GizmoIconUtility.SetIcon(gObj, icon);
		}
	}
	
	public static void SetIcon(this GameObject gObj, Texture2D texture)
	{
		GizmoIconUtility.SetIcon(gObj, texture);
	}
	
	public static void RemoveIcon(this GameObject gObj)
	{
		GizmoIconUtility.RemoveIcon(gObj);
	}
}
