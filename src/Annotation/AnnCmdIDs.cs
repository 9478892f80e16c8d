namespace DravoTec.WinForms.Annotation
{
	public enum AnnCommandID
	{	
		/// <summary>
		/// Command IDs share the range from 0x6500 to 0x6600; FirstCommand and Selector share the
		/// same value.
		/// </summary>
		FirstCommand    = 0x6500,  // First command ID for Chart/Annotation toolbar
		Reserved        = 0x65FF,  // The entire range is reserved for the toolbar

		/// <summary>
		/// The NewRectangle through NewPolygon values equal NewRectangle plus ObjType minus one,
		/// for example NewArc = 0x6501 + 4 - 1 = 0x6504.
		/// </summary>
		Selector        = 0x6500,
		NewRectangle    = 0x6501,
		NewCircle       = 0x6502,
		NewArrow        = 0x6503,
		NewArc          = 0x6504,
		NewPicture      = 0x6505,
		NewText         = 0x6506,
		NewBalloon      = 0x6507,
    NewPolygon      = 0x6508,
    
		FillColor       = 0x6509,
		BorderColor     = 0x650A,
		Cut             = 0x650B,
		Copy            = 0x650C,
		Paste           = 0x650D,
		BringToFront    = 0x650E,
		SendToBack      = 0x650F,
		Group           = 0x6510,
		Ungroup         = 0x6511,
		FlipVertical    = 0x6512,
		FlipHorizontal  = 0x6513,
		RotateRight     = 0x6514,
		RotateLeft      = 0x6515,
		Attach          = 0x6516,
		Detach          = 0x6517,
		AttachCenter    = 0x6518,
		AttachElastic   = 0x6519,
		Lock            = 0x651A,
		Delete          = 0x651B,
		Object          = 0x651C,
		BorderWidth     = 0x651D,
		BorderStyle     = 0x651E,
		ChangeFont      = 0x651F,
		LoadPicture     = 0x6520,

		LastCommand     = 0x6600,  // Last command ID for Chart/Annotation toolbar
		
        // Keep in sync with ObjType (NewRectangme + object type, in order)
	};


	public enum AnnObjCustCmd
	{
		RightClick       = 0
	};

	public enum StdAttr
	// Define the possible standard attributes.
	// These identifiers are decoupled from the actual values
	// used inside Annotation in order to allow registration
	// of new shapes 
	// ** KEEP IN SYNC WITH GetElemStdAttr
	{
		Color            = 0,
		Border           = 1,
		BorderColor      = 2,
		BorderWidth      = 3,
		BorderStyle      = 4,
		Attach           = 5,
		Enable           = 6,
		Link             = 7,
		Visible          = 8,
    Pattern          = 9,
	};

	/// <summary>
	/// The low nibble (Cursor mask) carries the cursor type, and the higher bits are independent
	/// flags, for example Size | Move = 0x0050.
	/// </summary>
	public enum HitFlag
	{		//*Object hit-test results (values may be OR'ed together)
		NoHit             = 0x0000,		//*Miss
		Move              = 0x0010,		//*Handle to move the object
		Select            = 0x0020,
		Size              = 0x0040,		// - ORs (add) with result of hit-on-size-handle
		/// <summary>
		/// Each directional size value already includes Size, for example SizeUp = 0x0040 + 0x0100
		/// = 0x0140, so testing for Size also matches it.
		/// </summary>
		SizeUp            = Size + 0x0100,		// - specific size handles..
		SizeDown          = Size + 0x0200,		// - specific size handles..
		SizeLeft          = Size + 0x0400,		// - specific size handles..
		SizeRight         = Size + 0x0800,		// - specific size handles..
		Multi             = 0x1000,		// Allow multiple selections
		Activate          = 0x2000,		// Allow object activation (double click)
		Modify            = 0x4000,		// Allow object modification
		Capture           = 0x8000,		//*Enable object manipulation; start dragging

		Cursor            = 0x000F,		// Mask obtaining the cursor type from the hit code	   

		// Cursor types, indexes into AnnotationList's cursor array.
		CursorSizeAll     = 1,
		CursorSizeWE      = 2,
		CursorSizeNS      = 3,
		CursorSizeNWSE    = 4,
		CursorSizeNESW    = 5,
		CursorCross       = 6,
		CursorIBeam       = 7,
		Inside            = Select,		// A pixel of the shape was hit
		Right             = SizeRight,
		Bottom            = SizeDown,
		SizeHoriz         = SizeLeft | SizeRight,		// both edges shift: the object moves
		SizeVert          = SizeUp | SizeDown,
		HitEndpoint1      = SizeLeft | SizeUp,		// start of a line
		HitEndpoint2      = SizeRight | SizeDown,		// end of a line
	}

	public enum ObjType
	{
		None     = 0,
		Rect     = 1,
		Circle   = 2,
		Arrow    = 3,
		Arc      = 4,
		Picture  = 5,
		Text     = 6,
		Balloon  = 7,
		Group    = 8,
    Polygon  = 9,

    // Keep in sync with GetElemUID

  };

	public enum AnnImageMode
	{
		Original    = 0,
		Stretch     = 1,
		Tile        = 2,
	}

	public enum BalloonTailCorner
	{
		TopLeft     = 0,
		TopRight    = 1,
		BottomRight = 2,
		BottomLeft  = 3,
	}

	public enum AttachMode
	{
		None        = 0,
		Point       = 1,
		Elastic     = 2,
	}
}
