/*
 * Marks a logic class with the node type or node category it handles; one class may carry several.
 */
namespace Assets.Resources.Scripts.Internal.Playback
{
    using System;

    [AttributeUsage(AttributeTargets.Class, Inherited = true, AllowMultiple = true)]
    public class CNodeLogicBindingAttribute : Attribute
    {
        public CName NodeType;

        public CName NodeCategory;
    }
}
