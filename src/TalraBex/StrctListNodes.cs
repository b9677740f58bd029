/*
 * Defines two singly linked list node types, one carrying a WORDSTRCT and one a LINEFRAGSTRCT;
 * each node holds its value and a reference to the next node, and a null Next ends the chain.
 */
using System.Windows.Forms;


namespace TalraBex
{
    class wordStrctListNode
    {
        private WORDSTRCT _data;
        private wordStrctListNode _next;

        public WORDSTRCT Data
        {
            get { return _data; }
            set { _data = value; }
        }

        public wordStrctListNode Next
        {
            get { return _next; }
            set { _next = value; }
        }

        /// <summary>
        /// Chains to the two-argument constructor with null, so the new node starts as a list tail.
        /// </summary>
        public wordStrctListNode(WORDSTRCT dataValue) : this(dataValue, null)
        { }

        public wordStrctListNode(WORDSTRCT dataValue, wordStrctListNode nextNode)
        {
            Data = dataValue;
            Next = nextNode;
        }
    }

    class lineFragStrctListNode
    {
        private LINEFRAGSTRCT _data;
        private lineFragStrctListNode _next;

        public LINEFRAGSTRCT Data
        {
            get { return _data; }
            set { _data = value; }
        }

        public lineFragStrctListNode Next
        {
            get { return _next; }
            set { _next = value; }
        }

        internal lineFragStrctListNode(LINEFRAGSTRCT dataValue)
            : this(dataValue, null)
        { }

        /// <summary>
        /// Passing the current head as nextNode prepends, making this node the new head.
        /// </summary>
        internal lineFragStrctListNode(LINEFRAGSTRCT dataValue,
         lineFragStrctListNode nextNode)
        {
            Data = dataValue;
            Next = nextNode;
        }
    }
}
