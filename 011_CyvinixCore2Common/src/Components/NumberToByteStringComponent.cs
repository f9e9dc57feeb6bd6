/*
 * Writes a byte count into the owning IText as human-readable text. The number shown is the long
 * set by a provider once one exists, else the serialized int Value. A FillStateHelper drives
 * redraws: it starts when the component is built or attached to an owner, stops when detached, and
 * re-runs FillStateInner when animated fields change. The magnitude selects one of four patterns,
 * and all eight size figures are passed to it, so any pattern may use any of them.
 */
using System;
using Cyvinix.Core1.Common.CyvinixLifeCycle;
using Cyvinix.Core1.Common.Utils;
using Lime;
using Yuzu;

namespace Cyvinix.Core2.Common.Components
{
    /// <summary>
    /// Для вывода информации по памяти.<br/>
    /// To display information from memory.
    /// </summary>
    [TangerineRegisterComponent]
    [TangerineMenuPath("Value Acceptors/")]
    [TangerineAllowedParentTypes(typeof(IText))]
    [TangerineTooltip("Для вывода информации по памяти.\n\n" +
                      "To display information from memory.")]
    public class NumberToByteStringComponent : CyvinixComponent<NumberToByteStringComponent>, IObjectAcceptor<long>, INumberAcceptor, IReferencableComponent
    {
		private readonly FillStateHelper<FillStateHelperPredefinedEnums.HierarchyIndependentComponent> fillStateHelper;

		private int number;

		/// <summary>
		/// Stays null until a provider or acceptor sets it, and from then on it takes precedence
		/// over number in NumberActual.
		/// </summary>
		private long? numberByProvider;

		private string id;

		/// <summary>
		/// By default each pattern shows only its own unit's whole count, so 1536 bytes with the Kb
		/// pattern shows "1Kb" and drops the 512-byte remainder.
		/// </summary>
		private string bytePattern = "{0}B";
		private string kBytePattern = "{1}Kb";
		private string mBytePattern = "{2}Mb";
		private string gBytePattern = "{3}Gb";

		public NumberToByteStringComponent()
		{
			fillStateHelper = new FillStateHelper<FillStateHelperPredefinedEnums.HierarchyIndependentComponent>(
				true, false, FillStateInner);
		}

        protected override void OnBuilt()
        {
            base.OnBuilt();

            fillStateHelper.Start(FillStateHelperPredefinedEnums.HierarchyIndependentComponent.OnBuilt);
        }

		protected override void OnOwnerChanged(Node oldOwner)
		{
			base.OnOwnerChanged(oldOwner);

			if (Owner != null)
			{
				fillStateHelper.Start(FillStateHelperPredefinedEnums.HierarchyIndependentComponent.OnOwnerChanged);
				return;
			}

			fillStateHelper.Stop(FillStateHelperPredefinedEnums.HierarchyIndependentComponent.OnOwnerChanged);
		}

		protected override void OnAnimated()
		{
			base.OnAnimated();

			fillStateHelper.ModelChanged();
		}

        private void FillStateInner(bool animated)
        {
            if (Owner is IText owner)
            {
                var actualNumber = NumberActual;

                string template;

                // The thresholds are 1024, 1024 squared and 1024 cubed, and negative counts also
                // fall into the byte pattern.
                if (actualNumber < 1024)
                {
                    template = bytePattern;
                }
                else if (actualNumber < 1048576)
                {
                    template = kBytePattern;
                }
                else if (actualNumber < 1073741824)
                {
                    template = mBytePattern;
                }
                else
                {
                    template = gBytePattern;
                }

				// The totals use double division, so 1536 bytes gives 1.5 for {5}.
				var totalKBytes = actualNumber / 1024d;
				var totalMBytes = totalKBytes / 1024;
				var totalGBytes = totalMBytes / 1024;

				try
				{
					// {0}-{3} are per-unit remainders from integer division modulo 1024, {4} is
					// the raw count, and {5}-{7} are the fractional totals. For example,
					// 3221225472 bytes selects the Gb pattern and gives {3} = 3.
					owner.Text = string.Format(template.Localize(),
						(actualNumber % 1024),
						(actualNumber / 1024) % 1024,
						(actualNumber / 1048576) % 1024,
						(actualNumber / 1073741824) % 1024,
						(actualNumber),
						totalKBytes,
						totalMBytes,
						totalGBytes);
				}
				catch (FormatException e)
				{
					// A pattern with a bad placeholder, such as {8}, shows this fixed message
					// instead of letting the FormatException escape.
					owner.Text = "Invalid format. Please check your \"pattern\" string";
				}
            }
        }

		[YuzuMember, TangerineStaticProperty]
		public string Id
		{
			get => id;
			[Obsolete("Yuzu Only")] set => id = value;
		}

		[YuzuMember]
		public int Value
		{
			get => number;
			[Obsolete("Yuzu Only")] set => SetAnimatedField(ref number, value);
		}

		[YuzuMember]
		[TangerineTooltip("{0} - bytes count\n" +
		                  "{1} - KBytes count\n" +
		                  "{2} - MBytes count\n" +
		                  "{3} - GBytes count\n" +
		                  "{4} - total bytes count\n" +
		                  "{5} - total KBytes count\n" +
		                  "{6} - total MBytes count\n" +
		                  "{7} - total GBytes count")]
		public string BytePattern
		{
			get => bytePattern;
			[Obsolete("Yuzu Only")] set => SetAnimatedField(ref bytePattern, value);
		}

		[YuzuMember]
		[TangerineTooltip("See BytePattern")]
		public string KBytePattern
		{
			get => kBytePattern;
			[Obsolete("Yuzu Only")] set => SetAnimatedField(ref kBytePattern, value);
		}

		[YuzuMember]
		[TangerineTooltip("See BytePattern")]
		public string MBytePattern
		{
			get => mBytePattern;
			[Obsolete("Yuzu Only")] set => SetAnimatedField(ref mBytePattern, value);
		}

		[YuzuMember]
		[TangerineTooltip("See BytePattern")]
		public string GBytePattern
		{
			get => gBytePattern;
			[Obsolete("Yuzu Only")] set => SetAnimatedField(ref gBytePattern, value);
		}

		/// <summary>
		/// The getter reports 0 while no provider value exists. This setter goes through the fill
		/// helper, while the two interface setters below go through SetAnimatedField.
		/// </summary>
		public long NumberByProvider
		{
			get => numberByProvider ?? 0;
			set => fillStateHelper.SetField(ref numberByProvider, value);
		}

		/// <summary>
		/// The cast truncates toward zero, so 2.9 becomes 2.
		/// </summary>
		double INumberAcceptor.Number { set => SetAnimatedField(ref numberByProvider, (long) value); }
	    long IObjectAcceptor<long>.Value { set => SetAnimatedField(ref numberByProvider, value); }

        /// <summary>
        /// The provider value wins whenever it is present; otherwise the int Value is widened to
        /// long.
        /// </summary>
        public long NumberActual => numberByProvider ?? number;
    }
}
