using System;

using System.Drawing;
using System.Drawing.Drawing2D;

namespace Altalia.Themes
{
	/// <summary>
	/// Represents modification of pen (abstract pen modification model).
	/// </summary>
	public class PenDescrModif
	{
		/// <summary>
		/// Function which retuns new pen based on the parent pen.
		/// </summary>
		/// <param name="parent">Parent pen.</param>
		/// <returns>Pen.</returns>
		public delegate PenDescr DerivedPenCreator(PenDescr parent);

		/// <summary>
		/// Function which retuns new pen based on the parent brush.
		/// </summary>
		/// <param name="parent">Parent brush.</param>
		/// <returns>Pen.</returns>
		public delegate PenDescr DerivedPenCreatorFromBrush(BrushDescr parent);

		/// <summary>
		/// Temp objects for creation.
		/// </summary>
		private readonly DerivedPenCreator _creator=null;
		/// <summary>
		/// A private clone of the last parent pen, used to detect when the parent changes.
		/// </summary>
		private PenDescr _srcPen=null;
		/// <summary>
		/// Temp objects for creation.
		/// </summary>
		private readonly DerivedPenCreatorFromBrush _creatorFromBrush=null;
		private BrushDescr _srcBrush=null;

		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="creator">Pen creator.</param>
		public PenDescrModif(DerivedPenCreator creator)
		{
			_creator=creator;
		}

		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="creator">Pen creator.</param>
		public PenDescrModif(DerivedPenCreatorFromBrush creator)
		{
			_creatorFromBrush=creator;
		}

		/// <summary>
		/// Pen modification common procedure.
		/// </summary>
		/// <returns></returns>
		public static PenDescrModif CreateDotterModif()
		{
			return new PenDescrModif(delegate(PenDescr pen)
				{	
					// Clones first, so that setting the style changes neither the parent nor the
					// stored source copy.
					pen = pen.Clone();
					pen.Style=DashStyle.Dot;
					return pen;	
				});
		}

		/// <summary>
		/// Pen modification common procedure.
		/// </summary>
		/// <returns></returns>
		public static PenDescrModif CreatePenFromBrushModif()
		{
			return new PenDescrModif(delegate(BrushDescr brush) 
				{	return brush.ToPen();	});
		}
		
		/// <summary>
		/// Builds a pen in the brush's color with the dot style, and width 1 from the PenDescr
		/// defaults.
		/// </summary>
		public static PenDescrModif CreateDottedPenFromBrushModif()
		{
			return new PenDescrModif(delegate(BrushDescr brush) 
				{
					PenDescr pen=brush.ToPen();
					// Setting the style is allowed because the pen returned by ToPen is new and
					// not yet locked.
					pen.Style=DashStyle.Dot;
					return pen;	
				});
		}

		/// <summary>
		/// Temp object.
		/// </summary>
		private PenDescr _myPen=null;
		
		/// <summary>
		/// Retrieves pen, performing modification.
		/// </summary>
		/// <param name="parent">Parent pen.</param>
		/// <returns>Pen.</returns>
		public PenDescr GetPen(PenDescr parent)
		{
			// The pen is derived again only when the parent stops being equal to the stored copy,
			// so repeated calls return the same instance.
			if ((_myPen==null)
				||(_srcPen==null)
				||(!_srcPen.Equals(parent)))
			{
				// The copy is stored before the creator runs, so the creator never sees the
				// caller's object.
				_srcPen=parent.Clone();
				_myPen=_creator(_srcPen);
			}
			
			return _myPen;
		}

		/// <summary>
		/// Retrieves pen, performing modification.
		/// </summary>
		/// <param name="parent">Parent brush.</param>
		/// <returns>Pen.</returns>
		public PenDescr GetPen(BrushDescr parent)
		{
			if ((_myPen==null)
				||(_srcBrush==null)
				||(!_srcBrush.Equals(parent)))
			{
				// The brush source is tracked in its own field, separate from the pen source.
				_srcBrush=parent.Clone();
				_myPen=_creatorFromBrush(_srcBrush);
			}
			
			return _myPen;
		}
	}
}
