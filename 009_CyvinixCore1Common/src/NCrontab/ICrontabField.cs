using System;

namespace NCrontab
{
	public delegate Exception ExceptionProvider();

	/// <summary>
	/// Representation of a CRON field in a <see cref="CrontabSchedule"/>.
	/// </summary>

	public interface ICrontabField
	{
		int GetFirst();
		/// <summary>
		/// Next value of the field at or after start.
		/// </summary>
		int Next(int start);
		bool Contains(int value);
	}
}
