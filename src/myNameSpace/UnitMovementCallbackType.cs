/*
 * Two members: Idle is 0 and the default, and Simple is 1.
 */
namespace myNameSpace{
	public enum UnitMovementCallbackType{
		Idle,Simple,
	}
}
