using System;

namespace Newtonsoft.Json
{
    /// <summary>
    /// An option for classes and interfaces. AllowNullItems stays false unless the bool constructor
    /// or the setter sets it, and the id constructor passes the id to JsonContainerAttribute.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Interface, AllowMultiple = false)]
    internal sealed class ArrayOptionsAttribute : JsonContainerAttribute
    {
        public ArrayOptionsAttribute() { }

        public ArrayOptionsAttribute(bool allowNullItems) { _allowNullItems = allowNullItems; }

        public ArrayOptionsAttribute(string id) : base(id) { }

        private bool _allowNullItems;
        public bool AllowNullItems { get { return _allowNullItems; } set { _allowNullItems = value; } }
    }
}
