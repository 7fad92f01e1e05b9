// Stand-in for the outside WPF toolkit's property grid attribute, which is not served here: it only
// marks a property as an expandable sub-object.
using System;

namespace Xceed.Wpf.Toolkit.PropertyGrid.Attributes
{
    [AttributeUsage(AttributeTargets.Property)]
    public class ExpandableObjectAttribute : Attribute
    {
    }
}
