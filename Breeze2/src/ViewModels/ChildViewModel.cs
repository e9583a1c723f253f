/*
 * Holds the marker attributes and the child and parent property pair used to mirror parent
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

    /// <summary>
    /// Names a property whose value depends on the marked proxied property, so that a change of
    /// the proxied property is announced for it too.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = true)]
    public sealed class NotifyPropertyChangedForAttribute : Attribute
    {
        public string PropertyName { get; }

        public NotifyPropertyChangedForAttribute(string propertyName)
        {
            this.PropertyName = propertyName;
        }
    }

    internal class ProxyProperty
    {
        public PropertyInfo Child;
        public PropertyInfo Parent;
    }
}
