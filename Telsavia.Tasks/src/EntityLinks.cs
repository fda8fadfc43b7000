using System;
using System.Data.Linq;

namespace Telsavia.Tasks
{
    /// <summary>
    /// Keeps both ends of a LINQ to SQL association in step when a row's parent reference is set:
    /// the row leaves the old parent's collection, joins the new one's, and its key follows.
    /// </summary>
    internal static class EntityLinks
    {
        internal static void Set<TParent, TChild>(ref EntityRef<TParent> reference, TParent value, TChild child,
            Func<TParent, EntitySet<TChild>> children, Action<TParent> setKey)
            where TParent : class where TChild : class
        {
            TParent previous = reference.Entity;
            if (previous == value && reference.HasLoadedOrAssignedValue)
                return;
            if (previous != null)
            {
                reference.Entity = null;
                children(previous).Remove(child);
            }
            reference.Entity = value;
            if (value != null)
                children(value).Add(child);
            setKey(value);
        }
    }
}
