/*
 * Holds bomb bonus tuning values that Yuzu fills from serialized data. Each setter is marked
 * obsolete so that any write outside deserialization produces a warning, which keeps the values
 * read-only for game code.
 */
using System;
using Yuzu;

namespace Match3.Game.Common
{
    public class BombBonusSettings
    {
        [YuzuMember]
        public int ExplosionPattern { get; [Obsolete("Yuzu Only")] set; }

        [YuzuMember]
        public float AdditionalLockCellTimeByExplosion { get; [Obsolete("Yuzu Only")] set; }

        [YuzuMember]
        public float ImplosionEffectDuration { get; [Obsolete("Yuzu Only")] set; }

        [YuzuMember]
        public float ImplosionEffectForceGain { get; [Obsolete("Yuzu Only")] set; }

        [YuzuMember]
        public float MinimalWaveDelayTime { get; [Obsolete("Yuzu Only")] set; }

        [YuzuMember]
        public float MaximalWaveDelayTime { get; [Obsolete("Yuzu Only")] set; }

        /// <summary>
        /// Single and double bombs each have a radius, a wave speed factor and a damage delay; the
        /// fast bomb has only a damage delay.
        /// </summary>
        [YuzuMember]
        public int SingleBombRadius { get; [Obsolete("Yuzu Only")] set; }

        [YuzuMember]
        public float SingleBombWaveSpeedFactor { get; [Obsolete("Yuzu Only")] set; }

        [YuzuMember]
        public float SingleBombExplosionDamageDelayTime { get; [Obsolete("Yuzu Only")] set; }

        [YuzuMember]
        public float FastBombExplosionDamageDelayTime { get; [Obsolete("Yuzu Only")] set; }

        [YuzuMember]
        public int DoubleBombRadius { get; [Obsolete("Yuzu Only")] set; }

        [YuzuMember]
        public float DoubleBombWaveSpeedFactor { get; [Obsolete("Yuzu Only")] set; }

        [YuzuMember]
        public float DoubleBombExplosionDamageDelayTime { get; [Obsolete("Yuzu Only")] set; }
    }
}
