/*
 * Holds the tuning values for the kite bonus flight, loaded by the Yuzu serializer. Each property
 * has a public getter and a setter marked obsolete, so normal code only reads the values.
 * KiteFlyData reads the flight values from the global bonus config: velocities, time factor,
 * attraction and border push. The nested TakeoffSettings hold launch parameters for each kite,
 * with one entry for a single kite and a list for double kites.
 */
using System.Collections.Generic;
using Lime;
using Yuzu;

namespace Match3.Game.Common
{
	public class KiteBonusSettings
	{
		/// <summary>
		/// When true, KiteFlyData also fetches the rotation animator and keys the velocity angle
		/// beside each position key.
		/// </summary>
		bool lookTowardMoveDirection;
		[YuzuMember]
		public bool LookTowardMoveDirection
		{
			get => lookTowardMoveDirection;
			[System.Obsolete("Yuzu Only")] set => lookTowardMoveDirection = value;
		}
		
		bool preferHighWeightedCellWhenWithBonus;
		[YuzuMember]
		public bool PreferHighWeightedCellWhenWithBonus
		{
			get => preferHighWeightedCellWhenWithBonus;
			[System.Obsolete("Yuzu Only")] set => preferHighWeightedCellWhenWithBonus = value;
		}
		
		bool dealsDamageAroundWhenActivatedByFlash;
		[YuzuMember]
		public bool DealsDamageAroundWhenActivatedByFlash
		{
			get => dealsDamageAroundWhenActivatedByFlash;
			[System.Obsolete("Yuzu Only")] set => dealsDamageAroundWhenActivatedByFlash = value;
		}
		
		/// <summary>
		/// KiteFlyData.FlyToMechanicCenter returns this flag for a kite without a bonus, and the
		/// next flag for one that carries a bonus.
		/// </summary>
		bool flyToMechanicCenterWhenSingle;
		[YuzuMember]
		public bool FlyToMechanicCenterWhenSingle
		{
			get => flyToMechanicCenterWhenSingle;
			[System.Obsolete("Yuzu Only")] set => flyToMechanicCenterWhenSingle = value;
		}
		
		bool flyToMechanicCenterWhenWithBonus;
		[YuzuMember]
		public bool FlyToMechanicCenterWhenWithBonus
		{
			get => flyToMechanicCenterWhenWithBonus;
			[System.Obsolete("Yuzu Only")] set => flyToMechanicCenterWhenWithBonus = value;
		}
		
		/// <summary>
		/// Seconds, converted to frames and added after the "Start1" marker to get the frame before
		/// the first position key.
		/// </summary>
		float takeOffTime;
		[YuzuMember]
		public float TakeOffTime
		{
			get => takeOffTime;
			[System.Obsolete("Yuzu Only")] set => takeOffTime = value;
		}
		
		/// <summary>
		/// Length of the first simulated velocity, which points along Right rotated by -90 degrees.
		/// </summary>
		float flyStartVelocity;
		[YuzuMember]
		public float FlyStartVelocity
		{
			get => flyStartVelocity;
			[System.Obsolete("Yuzu Only")] set => flyStartVelocity = value;
		}
		
		/// <summary>
		/// Each simulation step clamps the velocity length between this value and FlyMaxVelocity;
		/// the check compares squared lengths.
		/// </summary>
		float flyMinVelocity;
		[YuzuMember]
		public float FlyMinVelocity
		{
			get => flyMinVelocity;
			[System.Obsolete("Yuzu Only")] set => flyMinVelocity = value;
		}
		
		float flyMaxVelocity;
		[YuzuMember]
		public float FlyMaxVelocity
		{
			get => flyMaxVelocity;
			[System.Obsolete("Yuzu Only")] set => flyMaxVelocity = value;
		}
		
		/// <summary>
		/// Divided by 60 to give the simulation step. It also sets how fast the self-acceleration
		/// and side forces decay, so larger values shorten those phases.
		/// </summary>
		float flyTimeFactor;
		[YuzuMember]
		public float FlyTimeFactor
		{
			get => flyTimeFactor;
			[System.Obsolete("Yuzu Only")] set => flyTimeFactor = value;
		}
		
		/// <summary>
		/// Scales the vector from the position to the bounds centre; that vector is added to the
		/// velocity on every step.
		/// </summary>
		float attractionToCenter;
		[YuzuMember]
		public float AttractionToCenter
		{
			get => attractionToCenter;
			[System.Obsolete("Yuzu Only")] set => attractionToCenter = value;
		}
		
		/// <summary>
		/// Used twice: as the growth rate of the target pull, and multiplied by the cell size as
		/// the arrival radius that ends the simulation.
		/// </summary>
		float attractionToTarget;
		[YuzuMember]
		public float AttractionToTarget
		{
			get => attractionToTarget;
			[System.Obsolete("Yuzu Only")] set => attractionToTarget = value;
		}
		
		/// <summary>
		/// Scales the push back toward the bounds when a simulated position lies outside them.
		/// </summary>
		float escapeBorder;
		[YuzuMember]
		public float EscapeBorder
		{
			get => escapeBorder;
			[System.Obsolete("Yuzu Only")] set => escapeBorder = value;
		}
		
		TakeoffSettings singleKiteTakeoff;
		[YuzuMember]
		public TakeoffSettings SingleKiteTakeoff
		{
			get => singleKiteTakeoff;
			[System.Obsolete("Yuzu Only")] set => singleKiteTakeoff = value;
		}
		
		List<TakeoffSettings> doubleKiteTakeoff;
		[YuzuMember]
		public List<TakeoffSettings> DoubleKiteTakeoff
		{
			get => doubleKiteTakeoff;
			[System.Obsolete("Yuzu Only")] set => doubleKiteTakeoff = value;
		}

		public class TakeoffSettings
		{
			/// <summary>
			/// The setter clamps to at least 1, so 0 or -5 is stored as 1.
			/// </summary>
			int startNumber = 1;
			[YuzuMember]
			public int StartNumber
			{
				get => startNumber;
				[System.Obsolete("Yuzu Only")] set => startNumber = value.Clamp(1, int.MaxValue);
			}

			float animationSpeed = 1;
			[YuzuMember]
			public float AnimationSpeed
			{
				get => animationSpeed;
				[System.Obsolete("Yuzu Only")] set => animationSpeed = value;
			}
			
			/// <summary>
			/// Only used on the first build of a path, where it is doubled into the initial
			/// sideways force.
			/// </summary>
			float leaning;
			[YuzuMember]
			public float Leaning
			{
				get => leaning;
				[System.Obsolete("Yuzu Only")] set => leaning = value;
			}
			
			bool doubledByPowerUp;
			[YuzuMember] 
			public bool DoubledByPowerUp
			{
				get => doubledByPowerUp;
				[System.Obsolete("Yuzu Only")] set => doubledByPowerUp = value;
			}

			bool doubledWithBonus;
			[YuzuMember] 
			public bool DoubledWithBonus
			{
				get => doubledWithBonus;
				[System.Obsolete("Yuzu Only")] set => doubledWithBonus = value;
			}
		}
	}
}
