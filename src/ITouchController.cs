/// <summary>
/// Touch control that claims fingers by id, ordered by priority for dispatch.
/// </summary>
public interface ITouchController
{
	int Priority();
	bool FingerMove( int fingerId, float x, float y );
	bool FingerDown( int fingerId, float x, float y );
	bool FingerRelease( int fingerId, float x, float y );
	void Reset();
	void DebugRender();
}
