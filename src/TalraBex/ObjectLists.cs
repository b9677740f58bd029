namespace TalraBex
{
    /// <summary>
    /// Singly linked list of a shape's pixels. As in wordStrctList, AddLast appends at the tail.
    /// </summary>
    internal class pixObjectList
    {
        private pixObjectListNode firstNode;
        private pixObjectListNode lastNode;

        internal pixObjectListNode First()
        {
            return firstNode;
        }

        internal void AddLast(PIXOBJECT insertItem)
        {
            if (IsEmpty())
            {
                firstNode = lastNode = new pixObjectListNode(insertItem);
            }
            else
            {
                lastNode.Next = new pixObjectListNode(insertItem);
                lastNode = lastNode.Next;
            }
        }

        public bool IsEmpty()
        {
            return firstNode == null;
        }
    }

    /// <summary>
    /// Singly linked list of shapes in a line, fragment or word. AddLast appends at the tail.
    /// </summary>
    internal class charObjectList
    {
        private charObjectListNode firstNode;
        private charObjectListNode lastNode;

        internal charObjectListNode First()
        {
            return firstNode;
        }

        internal charObjectListNode Last()
        {
            return lastNode;
        }

        internal void AddLast(CHAROBJECT insertItem)
        {
            if (IsEmpty())
            {
                firstNode = lastNode = new charObjectListNode(insertItem);
            }
            else
            {
                lastNode.Next = new charObjectListNode(insertItem);
                lastNode = lastNode.Next;
            }
        }

        public bool IsEmpty()
        {
            return firstNode == null;
        }
    }
}
