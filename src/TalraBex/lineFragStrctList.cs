#region using


#endregion using

namespace TalraBex
{
    /// <summary>
    /// Singly linked list of LINEFRAGSTRCT items. An empty list has both ends null. firstNode is
    /// internal so callers can walk the list directly.
    /// </summary>
    internal class lineFragStrctList
    {
        //this is the 'head' of the list of nodes
        internal lineFragStrctListNode firstNode;

        //this is the 'tail' of the list of nodes
        private lineFragStrctListNode lastNode;

        private string Name;

        public lineFragStrctList(string listName)
        {
            Name = listName;
            firstNode = lastNode = null;
        }

        public lineFragStrctList() : this("lineFragStrctList")
        {
            ;
        }

        /*
         list manipulation members
         First - returns the 1st node in the list
         Last - Return the last node in the list
         AddFirst - inserts the item at the beginning of the list, at the head
         AddLast - inserts the item at the end of the list, at the tail
         RemoveFromFront - removes the first item in the list, from the head
         RemoveFromBack - removes the last item in the list, from the tail
         */
        internal lineFragStrctListNode First()
        {
            return firstNode;
        }

        private lineFragStrctListNode Last()
        {
            return lastNode;
        }

        /// <summary>
        /// This appends at the tail, so items stay in insertion order.
        /// </summary>
        internal void AddLast(LINEFRAGSTRCT insertItem)
        {
            if (IsEmpty())
            {
                firstNode = lastNode = new lineFragStrctListNode(insertItem);
            }
            else
            {
                lastNode.Next = new lineFragStrctListNode(insertItem);
                lastNode = lastNode.Next;
            }
        }

        /// <summary>
        /// This prepends at the head. The tail only changes when the list was
        /// empty.
        /// </summary>
        internal void AddFirst(LINEFRAGSTRCT insertItem)
        {
            if (IsEmpty())
            {
                firstNode = lastNode = new lineFragStrctListNode(insertItem);
            }
            else
            {
                firstNode = new lineFragStrctListNode(insertItem, firstNode);
            }
        }

        private LINEFRAGSTRCT RemoveFromFront()
        {
            if (IsEmpty())
            {
                // Removing from an empty list throws with the list name, so the caller can tell
                // which list failed.
                throw new EmptyListException(Name);
            }

            LINEFRAGSTRCT removeItem = firstNode.Data;

            // With a single node, both ends are cleared together so that lastNode never refers to
            // a removed node.
            if (firstNode == lastNode)
            {
                firstNode = lastNode = null;
            }
            else
            {
                firstNode = firstNode.Next;
            }

            return removeItem;
        }

        /// <summary>
        /// With no back links, the node before the tail is found by walking from the head, which is
        /// O(n).
        /// </summary>
        private LINEFRAGSTRCT RemoveFromBack()
        {
            if (IsEmpty())
            {
                throw new EmptyListException(Name);
            }

            LINEFRAGSTRCT removeItem = lastNode.Data;

            if (firstNode == lastNode)
            {
                firstNode = lastNode = null;
            }
            else
            {
                lineFragStrctListNode current = firstNode;

                while (current.Next != lastNode)
                {
                    current = current.Next;
                }

                lastNode = current;
                current.Next = null;
            }

            return removeItem;
        }

        public bool IsEmpty()
        {
            return firstNode == null;
        }
    }
}
