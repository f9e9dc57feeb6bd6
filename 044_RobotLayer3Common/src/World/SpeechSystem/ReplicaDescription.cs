/*
 * Immutable value describing one speech replica: its text, an optional sprite texture and a
 * cinematic flag, with emptiness and equality checks.
 */
using System;
using Cyvinix.Core1.Common.Assets;
using Cyvinix.Core1.Common.Extensions;
using Cyvinix.Core1.Common.Utils;
using Cyvinix.Core2.Common.ActivitiesSystem;
using Lime;


namespace Robot.Layer3.Common.World.SpeechSystem
{
    public struct ReplicaDescription
    {
        public readonly string Text;
        public readonly ITexture Sprite;
        public readonly bool IsCinematic;

        public ReplicaDescription(string text, ITexture sprite = null, bool isCinematic = false)
        {
            Text = text;
            Sprite = sprite;
            IsCinematic = isCinematic;
        }

        /// <summary>
        /// Empty only when all three hold: the sprite's string form is null or empty (a null sprite
        /// counts), the text is null or empty, and the replica is not cinematic. So ("", null,
        /// true) is not empty.
        /// </summary>
        public bool IsEmpty() => string.IsNullOrEmpty(Sprite?.ToString()) && string.IsNullOrEmpty(Text) && !IsCinematic;

        /// <summary>
        /// Sprites are compared with object.Equals and text with ordinal string equality.
        /// </summary>
        public bool Equals(ReplicaDescription other) => String.Equals(Text, other.Text) && object.Equals(Sprite, other.Sprite) && IsCinematic == other.IsCinematic;

        /// <summary>
        /// The cinematic flag is not part of this string.
        /// </summary>
        public override string ToString() => ($"{nameof(ReplicaDescription)}" +
                                              $" {nameof(Text)} = {Text}" +
                                              $" {nameof(Sprite)} = {Sprite}");

        /// <summary>
        /// The result always reports IsEmpty as true.
        /// </summary>
        public static ReplicaDescription BuildEmpty() => new ReplicaDescription(null, null, false);
    }
}
