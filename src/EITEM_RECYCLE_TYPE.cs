/// <summary>
/// Recycle bins; each RecyclableItem and RecycleContainer has one.
/// </summary>
public enum EITEM_RECYCLE_TYPE
{
	BATTERY,
	GLASS,
	METAL_AND_PLASTIC,
	PAPER
}
