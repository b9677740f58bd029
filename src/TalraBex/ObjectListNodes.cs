using System;
using TIGERLib;
using System.Drawing.Imaging;

namespace TalraBex
{
    /// <summary>
    /// Node for the pixObjectList class.
    /// </summary>
    internal class pixObjectListNode //A node for use with the corresponding linked lists.
    {
        // Members
        //-----------------------    
        private PIXOBJECT data; // Data: an instance of an object of class PIXOBJECT
        /// <summary>
        /// Stays null when the node is built with the one-argument constructor, making it the end
        /// of the chain.
        /// </summary>
        private pixObjectListNode next; // Link to the next pixObjectListNode.
        // Accessors
        public PIXOBJECT Data
        {
            get { return data; }
            // The setter is private, so a node's data is fixed once it is constructed; only its
            // link can change afterwards.
            private set { data = value; }
        }
        public pixObjectListNode Next
        {
            get { return next; }
            // Public so the owning list can splice nodes in and out. A null value marks this node
            // as the tail.
            set { next = value; }
        }
        // Constructors
        //-------------------------

        /// <summary>
        /// Constructor specifying the contents of the new node.
        /// <param name="dataValue">The data value of the new node.</param>
        /// </summary>
        public pixObjectListNode(PIXOBJECT dataValue)
            : this(dataValue, null)
        { }

        /// <summary>
        /// Constructor specifying the contents and link of the new node.
        /// <param name="dataValue">The data value of the new node.</param>
        /// <param name="nextNode">The link to the next pixObjectListNode of the new node.</param>
        /// </summary>
        public pixObjectListNode(PIXOBJECT dataValue, pixObjectListNode nextNode)
        {
            // Assigned through the property, because the private setter is the only way to write
            // the data.
            Data = dataValue;
            Next = nextNode;
        }
    }

    /// <summary>
    /// Node for the charObjectList class.
    /// </summary>
    internal class charObjectListNode //A node for use with the corresponding linked lists.
    {
        // Members
        //-----------------------    
        private CHAROBJECT data; // Data: an instance of an object of class CHAROBJECT
        private charObjectListNode next; // Link to the next charObjectListNode.
        // Accessors
        public CHAROBJECT Data
        {
            get { return data; }
            // Unlike pixObjectListNode, this setter is public, so a list can swap the character
            // held by a node without relinking.
            set { data = value; }
        }
        public charObjectListNode Next
        {
            get { return next; }
            // Public so the list can relink nodes. Null means this node is the tail.
            set { next = value; }
        }
        // Constructors
        //-------------------------

        /// <summary>
        /// Constructor specifying the contents of the new node.
        /// <param name="dataValue">The data value of the new node.</param>
        /// </summary>
        public charObjectListNode(CHAROBJECT dataValue)
            : this(dataValue, null)
        { }

        /// <summary>
        /// Constructor specifying the contents and link of the new node.
        /// <param name="dataValue">The data value of the new node.</param>
        /// <param name="nextNode">The link to the next charObjectListNode of the new node.</param>
        /// </summary>
        public charObjectListNode(CHAROBJECT dataValue, charObjectListNode nextNode)
        {
            Data = dataValue;
            Next = nextNode;
        }
    }

    /// <summary>
    /// An Exception to be thrown when an object tries to access an empty list.
    /// </summary>
    internal class EmptyListException : Exception
    {
        //Constructors
        //----------------
        /// <summary>
        /// Default Constructor.
        /// </summary>
        public EmptyListException() : base("The list is empty.") { }

        /// <summary>
        /// Constructor specifying the name of the list.
        /// </summary>
        public EmptyListException(string name) : base("The " + name + " is empty.") { }

        /// <summary>
        /// Constructor specifying a message and an Exception.
        /// </summary>
        public EmptyListException(string exception, Exception inner) : base(exception, inner) { }
    }
}
