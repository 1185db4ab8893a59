/*
 * Tree node holding an any-typed Text and an initially empty list of child nodes.
 */
using System.Collections.Generic;

namespace LRCJQ
{
    public class node
    {
        public object Text { get; set; }
        public List<node> Nodes { get; set; } = new List<node>();

    }
}
