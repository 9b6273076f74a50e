// Stand-in for the Advanced Inspector's attributes (AdvancedInspector), for running the game's scripts without Unity.
using System;
using UnityEngine;

namespace AdvancedInspector
{
    public enum InspectorLevel
    {
        Basic,
        Advanced,
        Debug
    }

    /// <summary>Shows a member in the inspector; methodName names a condition method.</summary>
    [AttributeUsage(AttributeTargets.All)]
    public class InspectAttribute : Attribute
    {
        public InspectorLevel Level;
        public int Priority;
        public string MethodName;

        public InspectAttribute()
        {
        }

        public InspectAttribute(int priority)
        {
            Priority = priority;
        }

        public InspectAttribute(InspectorLevel level)
        {
            Level = level;
        }

        public InspectAttribute(string methodName, int priority = 0)
        {
            MethodName = methodName;
            Priority = priority;
        }
    }

    [AttributeUsage(AttributeTargets.All)]
    public class DescriptorAttribute : Attribute
    {
        public string Name;
        public string Description;

        public DescriptorAttribute(string name, string description)
        {
            Name = name;
            Description = description;
        }
    }

    [AttributeUsage(AttributeTargets.All)]
    public class ReadOnlyAttribute : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.All)]
    public class SpacingAttribute : Attribute
    {
        public int Before;
        public int After;

        public SpacingAttribute()
        {
        }

        public SpacingAttribute(int before)
        {
            Before = before;
        }
    }

    [AttributeUsage(AttributeTargets.All)]
    public class TitleAttribute : Attribute
    {
        public FontStyle Style;
        public string Message;

        public TitleAttribute(FontStyle style, string message)
        {
            Style = style;
            Message = message;
        }
    }

    [AttributeUsage(AttributeTargets.All)]
    public class ExpandableAttribute : Attribute
    {
        public bool Expandable = true;
        public bool AlwaysExpanded;
    }

    /// <summary>Restricts a field's values to those the named method returns.</summary>
    [AttributeUsage(AttributeTargets.All)]
    public class RestrictAttribute : Attribute
    {
        public string MethodName;

        public RestrictAttribute(string methodName)
        {
            MethodName = methodName;
        }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class AdvancedInspectorAttribute : Attribute
    {
        public bool ShowScript = true;
    }
}
