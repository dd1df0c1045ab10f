namespace Jalranix.BrxEnums
{
	// WindowDoorOpening.Enum.cs

	// Enum                        : kSomeName
	// Else must be, start with    : k  SomeName
	// Else mustn't, start with    : k xxxxx

	public enum WDOElementType
	{
		kInvalid = -1,

		/// <summary>
		/// kFirst aliases kWindow; kSize is the count of types from kFirst and must stay last.
		/// </summary>
		kFirst = 0,
		kWindow = kFirst,
		kDoor,

		kOpeningAny,
		kOpeningWall,
		kOpeningFloor,
		kOpeningCeiling,
		kOpeningRoof,
		kOpeningStructural,
		kOpeningShaft,
		kOpeningGenericModel,

		kSize
	}
}
