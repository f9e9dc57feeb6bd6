/*
 * Extends TimeToStringComponent by picking a serialized, editor-visible template from the span's
 * components: days, then hours, then minutes. The base class fills {0}-{3} with days, hours,
 * minutes and seconds.
 */
using System;
using Lime;
using Yuzu;

namespace Cyvinix.Core2.Common.Components
{
	/// <summary>
	/// Нужен для вывода времени в формате дни часы минуты.<br/>
	/// It is needed to display time in the format days hours minutes.
	/// </summary>
	[TangerineRegisterComponent]
	[TangerineMenuPath("Value Acceptors/")]
    [TangerineTooltip("Нужен для вывода времени в формате дни часы минуты.\n\n" +
                      "It is needed to display time in the format days hours minutes.")]
    public class ShortTimeToStringComponent : TimeToStringComponent
    {
        [YuzuMember]
        public string DaysFormat
        {
            get => daysFormat;
            [Obsolete("Yuzu Only")] set => daysFormat = value;
        }

        [YuzuMember] public string HoursFormat
        {
            get => hoursFormat;
            [Obsolete("Yuzu Only")] set => hoursFormat = value;
        }

        [YuzuMember] public string MinutesFormat
        {
            get => minutesFormat;
            [Obsolete("Yuzu Only")] set => minutesFormat = value;
        }

        [YuzuMember] public string NullTimeFormat
        {
            get => nullTimeFormat;
            [Obsolete("Yuzu Only")] set => nullTimeFormat = value;
        }

        private string daysFormat = "{0:D2}:{1:D2}";
		private string hoursFormat = "{1:D2}:{2:D2}";
		private string minutesFormat = "{2:D2}:{3:D2}";
		private string nullTimeFormat = "[]Full";

		protected override string GetTemplate(TimeSpan timeSpan)
		{
			if (timeSpan.Days > 0)
				return DaysFormat;

			if (timeSpan.Hours > 0)
				return HoursFormat;

			// Seconds is negative only for negative spans, so a non-negative span under an hour
			// uses MinutesFormat; for example, 5 min 7 s renders "05:07". NullTimeFormat is
			// reached only when the seconds component is negative.
			if (timeSpan.Seconds >= 0)
				return MinutesFormat;

			return NullTimeFormat;
		}
	}
}
