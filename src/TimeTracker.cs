using System;
using System.IO;
using StreamUtils;

/// <summary>
/// Counts the periods begun since the last check, on the wall clock, so that the count carries
/// across runs. Align.Day, the one alignment, starts the periods at local midnight. Times are in
/// seconds since 1970 (UTC) unless the name says otherwise.
/// </summary>
public class TimeTracker
{
	public enum Align
	{
		Day
	}

	public static readonly long LaunchTime = getTickCount() / 1000;

	private readonly long m_Period;
	private long m_LastCheck;

	public TimeTracker(long period, Align align)
	{
		m_Period = period;
	}

	/// <summary>
	/// Milliseconds since 1970 (UTC).
	/// </summary>
	public static long getTickCount()
	{
		return DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
	}

	/// <summary>
	/// Seconds now.
	/// </summary>
	public static long TimeInFrame
	{
		get { return getTickCount() / 1000; }
	}

	/// <summary>
	/// Number of period starts passed since the last call, 0 if none; the call consumes them. A
	/// tracker never checked counts from 1970.
	/// </summary>
	public int CheckCounters()
	{
		long now = TimeInFrame;
		long count = PeriodIndex(now) - PeriodIndex(m_LastCheck);
		m_LastCheck = now;
		return count > 0 ? (int)count : 0;
	}

	/// <summary>
	/// Seconds until the next period starts.
	/// </summary>
	public long GetTimeLeft()
	{
		long now = TimeInFrame;
		return (PeriodIndex(now) + 1) * m_Period - Local(now);
	}

	public void Read(Stream Stream)
	{
		m_LastCheck = Stream.ReadInt64();
	}

	public void Write(Stream Stream)
	{
		Stream.WriteInt64(m_LastCheck);
	}

	/// <summary>
	/// A last check later than now means the clock was set back; counting then starts again from
	/// this launch.
	/// </summary>
	public void PostLoad()
	{
		if (m_LastCheck > LaunchTime)
			m_LastCheck = LaunchTime;
	}

	private long Local(long time)
	{
		return time + (long)TimeZoneInfo.Local.GetUtcOffset(DateTimeOffset.FromUnixTimeSeconds(time)).TotalSeconds;
	}

	private long PeriodIndex(long time)
	{
		return Local(time) / m_Period;
	}
}
