#region using


#endregion using

namespace TalraBex
{
    /// <summary>
    /// Singly linked list of WORDSTRCT items that tracks its head and tail. An empty list has both
    /// firstNode and lastNode null.
    /// </summary>
    internal class wordStrctList
    {
        //this is the 'head' of the list of nodes
        private wordStrctListNode firstNode;

        //this is the 'tail' of the list of nodes
        private wordStrctListNode lastNode;

        private string Name;

        public wordStrctList(string listName)
        {
            Name = listName;
            firstNode = lastNode = null;
        }

        public wordStrctList() : this("wordStrctList")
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
        internal wordStrctListNode First()
        {
            return firstNode;
        }

        internal wordStrctListNode Last()
        {
            return lastNode;
        }

        /// <summary>
        /// This appends at the tail. Existing nodes keep their order, so repeated
        /// calls build the list in insertion order.
        /// </summary>
        internal void AddLast(WORDSTRCT insertItem)
        {
            if (IsEmpty())
            {
                firstNode = lastNode = new wordStrctListNode(insertItem);
            }
            else
            {
                lastNode.Next = new wordStrctListNode(insertItem);
                lastNode = lastNode.Next;
            }
        }

        /// <summary>
        /// This prepends at the head. The tail is only set when the list was
        /// empty.
        /// </summary>
        internal void AddFirst(WORDSTRCT insertItem)
        {
            if (IsEmpty())
            {
                firstNode = lastNode = new wordStrctListNode(insertItem);
            }
            else
            {
                firstNode = new wordStrctListNode(insertItem, firstNode);
            }
        }

        private WORDSTRCT RemoveFromFront()
        {
            if (IsEmpty())
            {
                // Removing from an empty list throws and carries the list name, so the caller can
                // tell which list failed.
                throw new EmptyListException(Name);
            }

            WORDSTRCT removeItem = firstNode.Data;

            // When there is a single node, both ends must be cleared together, or lastNode would
            // still point at the removed node.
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
        /// The list has no back links, so finding the new tail means walking from the head. This
        /// costs O(n) per call.
        /// </summary>
        private WORDSTRCT RemoveFromBack()
        {
            if (IsEmpty())
            {
                throw new EmptyListException(Name);
            }

            WORDSTRCT removeItem = lastNode.Data;

            if (firstNode == lastNode)
            {
                firstNode = lastNode = null;
            }
            else
            {
                wordStrctListNode current = firstNode;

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
