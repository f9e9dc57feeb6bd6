/*
 * Closes the closest fragment found for the owner node on click and, optionally, on any mouse
 * press. When CloseOnAnyInput is set at build time, OnBuilt creates an early-update component,
 * Start attaches it to the owner and Stop removes it from the node passed in, so the per-frame
 * check runs only while started. If no fragment is found, the null-conditional call does nothing.
 */
using Cyvinix.Core1.Common.Components;
using static Cyvinix.Core1.Common.CitronLifeCycle.CitronBehaviorComponentLibrary;
using Cyvinix.Core2.Common.GameSystem;
using Lime;
using Yuzu;

namespace Cyvinix.Core2.Common.ActivitiesSystem
{
	[TangerineRegisterComponent]
	[TangerineMenuPath("Input/")]
	[TangerineTooltip("[Art]\n" +
					  "Закрыть первый попавшийся вверх по иерархии фрагмент.\n\n" +
					  "Close the first fragment up the hierarchy.")]
	public class CloseClosestFragmentOnClickComponent : BaseOnClickComponent<CloseClosestFragmentOnClickComponent>
	{
		private EarlyUpdate<CloseClosestFragmentOnClickComponent> earlyUpdateComponent;
		private bool closeOnAnyInput;

		protected override void OnBuilt()
		{
			base.OnBuilt();

			// The null check keeps a repeated build from creating a second update component;
			// turning the flag on after build adds none.
			if (CloseOnAnyInput && (earlyUpdateComponent == null))
			{
				earlyUpdateComponent = new EarlyUpdate<CloseClosestFragmentOnClickComponent>(OnUpdateInner);
			}
		}

		protected override void Start()
		{
			base.Start();

			if (earlyUpdateComponent != null)
			{
				Owner.Components.Add(earlyUpdateComponent);
			}
		}

		protected override void Stop(Node owner)
		{
			base.Stop(owner);

			if (earlyUpdateComponent != null)
			{
				owner.Components.Remove(earlyUpdateComponent);
			}
		}

		protected override void OnClick()
		{
			CloseClosestFragment();
		}

		private void OnUpdateInner(float delta)
		{
			// This checks for any mouse press anywhere each frame, apart from the click handling
			// in the base class.
			if (Game.Input.DirectInput.WasMousePressed())
			{
				CloseClosestFragment();
			}
		}

		private void CloseClosestFragment()
		{
			Fragment.FindClosestFragmentFor(Owner)?.RemoveFromActivity();
		}

		[YuzuMember]
		[TangerineStaticProperty]
		[TangerineTooltip(
			"Нужно ли закрывать при любом вводе (тап в любое место на экране).\n" +
			"\n" +
			"Is need to close on any input (tap anywhere on the screen).")]
		public bool CloseOnAnyInput
		{
			get => closeOnAnyInput;

			[System.Obsolete("Yuzu Only")]
			set => closeOnAnyInput = value;

		}

	}
}
