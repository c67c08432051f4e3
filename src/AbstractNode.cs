/*
 * Abstract outline node: each node supplies an image key, child nodes, and start and end line and
 * column positions in the source.
 */
using System.Collections.Generic;

namespace Oblanex.PluginForJS.Addin
{
    public abstract class AbstractNode
    {
        public abstract string ImageKey { get; }
        public abstract IList<AbstractNode>  ChildNodes{get;}
        public abstract int StartLine { get; }
        public abstract int EndLine { get; }
        public abstract int StartColumn { get; }
        public abstract int EndColumn { get; }
    }
}
