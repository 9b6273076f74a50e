// Stand-in for the Advanced Inspector's attributes (AdvancedInspector), for running the game's scripts without Unity.
// They only arrange the editor's inspector, so here they are declarations.
using System;
using UnityEngine;

namespace AdvancedInspector
{
    public enum InspectorLevel { Basic, Advanced, Debug }

    [AttributeUsage(AttributeTargets.All)]
    public class InspectAttribute : Attribute
    {
        public InspectAttribute() { }
        public InspectAttribute(int priority) { }
        public InspectAttribute(InspectorLevel level) { }
        public InspectAttribute(string methodName, int priority = 0) { }
    }

    [AttributeUsage(AttributeTargets.All)]
    public class DescriptorAttribute : Attribute
    {
        public DescriptorAttribute(string name, string description) { }
    }

    [AttributeUsage(AttributeTargets.All)]
    public class ReadOnlyAttribute : Attribute { }

    [AttributeUsage(AttributeTargets.All)]
    public class SpacingAttribute : Attribute
    {
        public int Before;
        public SpacingAttribute() { }
        public SpacingAttribute(int before) { Before = before; }
    }

    [AttributeUsage(AttributeTargets.All)]
    public class TitleAttribute : Attribute
    {
        public TitleAttribute(FontStyle style, string message) { }
    }

    [AttributeUsage(AttributeTargets.All)]
    public class ExpandableAttribute : Attribute
    {
        public bool Expandable = true;
        public bool AlwaysExpanded;
    }

    [AttributeUsage(AttributeTargets.All)]
    public class RestrictAttribute : Attribute
    {
        public RestrictAttribute(string methodName) { }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class AdvancedInspectorAttribute : Attribute
    {
        public bool ShowScript = true;
    }
}
