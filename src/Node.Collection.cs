/*
 * A tree node holding a text label and a collection of child nodes; Nodes starts null.
 */
using CPF;

namespace LRCJQ
{
    public class Node
    {
        string text;
        Collection<Node> nodes;
        public string Text { get => text; set => text = value; }
        public Collection<Node> Nodes { get => nodes; set => nodes = value; }

        public Node()
        {

        }
    }
}
