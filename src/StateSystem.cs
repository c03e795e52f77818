/*
 * Saves a time value on write and, on read, raises TimeInvalidated when the stored value is later
 * than TimeTracker.LaunchTime.
 */
using System.IO;
using StreamUtils;

public sealed class StateSystem : IGameState
{
    public bool TimeInvalidated;
    public long PrevGameWorkTime;

//------------------------ api ---------------------------------

    public StateSystem ()
    {
        SetDefaults ();

        RegisterReader( 1, Reader_V1 );

        RegisterWriter( 1, Writer_V1 );
    }

//-----------------

    private void Reader_V1 (Stream Stream)
    {
        PrevGameWorkTime = Stream.ReadInt64 ();
        // Example: a stored 5000 against a LaunchTime of 4000 sets the flag to true.
        TimeInvalidated = TimeTracker.LaunchTime < PrevGameWorkTime;
    }

//-----------------

    private void Writer_V1 (Stream Stream)
    {
        // Writes the current tick count divided by 1000, not PrevGameWorkTime. This is the value
        // Reader_V1 later compares with LaunchTime.
        Stream.WriteInt64 (TimeTracker.getTickCount () / 1000);
    }

//-----------------

    public override void SetDefaults ()
	{
        PrevGameWorkTime = 0;
	}
};
