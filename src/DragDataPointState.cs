// The catalogue's data-point items (BundleType.DataPoint): the clicked data-point model is dragged into the scene and
// placed as a placement of that model, as DragPlacementState places the other models.
namespace Dranonor
{
	/// <summary>
	/// Adds no members, so DragPlacementState's handlers run unchanged.
	/// </summary>
	public class DragDataPointState : DragPlacementState
	{
	}
}
