/*
 * Holds the marker attribute and the child and parent property pair used to mirror parent
 * properties into child view models.
 */
namespace Breeze2.ViewModels
{
    using System;
    using System.Reflection;
    using CyviVex.Common;

    public sealed class ProxiedFromParentAttribute : Attribute
    {
        public string ParentName { get; }

        /// <summary>
        /// A null name means the parent property has the same name as the child one.
        /// </summary>
        public ProxiedFromParentAttribute(string parentName = null)
        {
            this.ParentName = parentName;
        }
    }

    internal class ProxyProperty
    {
        public PropertyInfo Child;
        public PropertyInfo Parent;
    }
}
