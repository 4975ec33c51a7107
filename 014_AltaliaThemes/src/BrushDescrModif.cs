using System;
using System.Drawing;

namespace Altalia.Themes
{
	/// <summary>
	/// Represents modification of brush (abstract brush modification model).
	/// </summary>
	public class BrushDescrModif
	{
		/// <summary>
		/// Function which retuns new brush based on the parent brush.
		/// </summary>
		/// <param name="parent">Parent brush.</param>
		/// <returns>Brush.</returns>
		public delegate BrushDescr DerivedBrushCreator(BrushDescr parent);

		/// <summary>
		/// Function which retuns new brush based on the parent pen.
		/// </summary>
		/// <param name="parent">Parent pen.</param>
		/// <returns>Brush.</returns>
		public delegate BrushDescr DerivedBrushCreatorFromPen(PenDescr parent);

		/// <summary>
		/// Temp objects for creation.
		/// </summary>
		private readonly DerivedBrushCreator _creator=null;
		/// <summary>
		/// Holds a private clone of the last parent, so later changes to the caller's object cannot
		/// alter the stored key.
		/// </summary>
		private BrushDescr _srcBrush=null;
		/// <summary>
		/// Temp objects for creation.
		/// </summary>
		private readonly DerivedBrushCreatorFromPen _creatorFromPen=null;
		private PenDescr _srcPen=null;

		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="creator">Brush creator.</param>
		public BrushDescrModif(DerivedBrushCreator creator)
		{
			_creator=creator;
		}

		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="creator">Brush creator.</param>
		public BrushDescrModif(DerivedBrushCreatorFromPen creator)
		{
			_creatorFromPen=creator;
		}

		/// <summary>
		/// Brush modification common procedure.
		/// </summary>
		/// <returns></returns>
		public static BrushDescrModif CreateBrushFromPenModif()
		{
			// Gives a solid brush with the pen's color. Width and style are not carried over.
			return new BrushDescrModif(delegate(PenDescr parent) 
				{	return parent.ToBrush();	});
		}

		/// <summary>
		/// Temp object.
		/// </summary>
		private BrushDescr _myBrush=null;

		/// <summary>
		/// Retrieves brush, performing modification.
		/// </summary>
		/// <param name="parent">Parent brush.</param>
		/// <returns>Brush.</returns>
		public BrushDescr GetBrush(BrushDescr parent)
		{
			// The derived brush is rebuilt only when the parent no longer equals the stored copy;
			// otherwise the same instance is returned.
			if ((_myBrush==null)
				||(_srcBrush==null)
				||(!_srcBrush.Equals(parent)))
			{
				// Clones before calling the creator, so the creator works on a copy and never on
				// the caller's object.
				_srcBrush=parent.Clone();
				_myBrush=_creator(_srcBrush);
			}
			
			return _myBrush;
		}

		/// <summary>
		/// Retrieves brush, performing modification.
		/// </summary>
		/// <param name="parent">Parent pen.</param>
		/// <returns>Brush.</returns>
		public BrushDescr GetBrush(PenDescr parent)
		{
			// The source pen is tracked in its own field, separate from the source brush.
			if ((_myBrush==null)
				||(_srcPen==null)
				||(!_srcPen.Equals(parent)))
			{
				_srcPen=parent.Clone();
				_myBrush=_creatorFromPen(_srcPen);
			}
			
			return _myBrush;
		}
	}
}
