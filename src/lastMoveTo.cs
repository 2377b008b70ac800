/*
 * Bundles the arguments of one movement request: the positions, the callback type, an extra object
 * and the path callback.
 */
using System.Collections.Generic;
using Path = System.Collections.Generic.List<MapPos>;

public class LastMoveTo {
	public List<MapPos> mapPos;
	public myNameSpace.UnitMovementCallbackType callbackType;
	public object obj;
	public UnitMovement.PathCallback callback;
	
	public LastMoveTo(List<MapPos> _mapPos, myNameSpace.UnitMovementCallbackType _callbackType, object _obj, UnitMovement.PathCallback _callback) {
		this.mapPos = _mapPos;
		this.callbackType = _callbackType;
		this.obj = _obj;
		this.callback = _callback;
	}
	/// <summary>
	/// Wraps a single position in a one-item list and delegates to the list constructor.
	/// </summary>
	public LastMoveTo(MapPos _mapPos, myNameSpace.UnitMovementCallbackType _callbackType, object _obj, UnitMovement.PathCallback _callback): this(new List<MapPos>() {_mapPos}, _callbackType, _obj, _callback) {
	}
}
