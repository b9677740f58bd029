/*
 * Keeps CHARSTRCT items in a singly linked chain with head and tail references, so appends take
 * constant time while removing from the back walks from the head to find the new tail. firstNode
 * is null exactly when the list is empty, and both ends are cleared together when the last item is
 * removed.
 */
namespace TalraBex
{
    class charStrctList
    {
        private charStrctListNode firstNode;
        private charStrctListNode lastNode;
        private string Name;

        public charStrctList(string listName)
        {
            Name = listName;
            firstNode = lastNode = null;
        }

        /// <summary>
        /// Lists built without a name report this fixed name in EmptyListException messages.
        /// </summary>
        public charStrctList() : this("charStrctList") { }

        internal charStrctListNode First()
        {
            return firstNode;
        }

        private charStrctListNode Last()
        {
            return lastNode;
        }

        internal void AddLast(CHARSTRCT insertItem)
        {
            charStrctListNode gInsertPoint;

            if (IsEmpty())
            {
                this.firstNode = this.lastNode =
                   gInsertPoint = new charStrctListNode(insertItem);
            }
            else
            {
                this.lastNode.Next =
                       gInsertPoint = new charStrctListNode(insertItem);

                this.lastNode = gInsertPoint;
            }
        }

        /// <summary>
        /// Passing the old head to the node constructor links the new node in front; lastNode only
        /// changes when the list was empty.
        /// </summary>
        private void AddFirst(CHARSTRCT insertItem)
        {
            if (IsEmpty())
                firstNode = lastNode = new charStrctListNode(insertItem);
            else

                firstNode = new charStrctListNode(insertItem, firstNode);
        }

        private CHARSTRCT RemoveFromFront()
        {
            if (IsEmpty())
                throw new EmptyListException(Name);

            CHARSTRCT removeItem = firstNode.Data;

            if (firstNode == lastNode)
                firstNode = lastNode = null;
            else
                firstNode = firstNode.Next;

            return removeItem;
        }

        private CHARSTRCT RemoveFromBack()
        {
            if (IsEmpty())
                throw new EmptyListException(Name);

            CHARSTRCT removeItem = lastNode.Data;

            if (firstNode == lastNode)
                firstNode = lastNode = null;
            else
            {
                charStrctListNode current = firstNode;

                // Stops on the node before the tail; the firstNode == lastNode check above
                // guarantees at least two nodes at this point.
                while (current.Next != lastNode)
                    current = current.Next;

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
