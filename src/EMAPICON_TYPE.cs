/// <summary>
/// World map icons: OPENED loads its level, NOT_OPENED opens its nonOpenedContainer.
/// </summary>
public enum EMAPICON_TYPE
{
	OPENED,
	NOT_OPENED
}
