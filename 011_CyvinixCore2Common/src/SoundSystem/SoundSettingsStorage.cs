/*
 * Persisted sound settings for music, voice and effects, each with a volume and an on/off flag,
 * defaulting to full volume and enabled.
 */
using Cyvinix.Core1.Common.Store;
using Yuzu;

namespace Cyvinix.Core2.Common.SoundSystem
{
  public class SoundSettingsStorage : IAsyncStorage2Member
  {
    [YuzuMember]
    public float MusicVolume = 1f;

    [YuzuMember]
    public bool MusicEnabled = true;

    [YuzuMember]
    public float VoiceVolume = 1f;

    [YuzuMember]
    public bool VoiceEnabled = true;

    [YuzuMember]
    public float EffectsVolume = 1f;

    [YuzuMember]
    public bool EffectsEnabled = true;

    void IAsyncStorage2Member.OnChanged()
    {
    }

    IAsyncStorage2Member IAsyncStorage2Member.Clone()
    {
      // A shallow copy is complete because every field is a value type.
      return (IAsyncStorage2Member) this.MemberwiseClone();
    }
  }
}
