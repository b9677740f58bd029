namespace TalraBex
{
    // linked list node class
    class charStrctListNode
    {
	private CHARSTRCT data; // data stored in this node
	/// <summary>
	/// A null next marks this node as the last in the chain, and the one-argument constructor
	/// always starts a node that way.
	/// </summary>
	private charStrctListNode next; // next node in list

	// constructor to create a charStrctListNode that refers to dataValue
	public charStrctListNode( CHARSTRCT dataValue )
	    : this( dataValue, null )
	{                                 
	} // end one-argument charStrctListNode constructor

	// constructor to create charStrctListNode that refers to dataValue
	// and to next
	public charStrctListNode( CHARSTRCT dataValue, charStrctListNode nextNode )
	{      
	    // Assigning through the properties means any check later added to the setters also runs at
	    // construction.
	    Data = dataValue;
	    Next = nextNode;
	} // end two-argument charStrctListNode constructor

	// property Data
	public CHARSTRCT Data
	{	
	    set 
	    {                  // set data in node
		data = value;
	    } // end set
	    get
	    {                  // get data from node
		return data;
	    } // end get
	} // end property Data

	// property Next

	public charStrctListNode Next
	{	
	    set 
	    {                  // assign one node to refer to another
		next = value;
	    } // end set
	    get
	    {                  // return node
		return next;
	    } // end get
	} // end property Next
    }	
}
