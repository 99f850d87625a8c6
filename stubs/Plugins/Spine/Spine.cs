// Stand-in for the Spine runtime (namespace Spine) (Unity can't run here): there is no skeleton data, so every animation
// lasts 0.3 s; looped entries loop, an entry replaced before its end never completes, Complete events fire as in Spine.
using System.Collections.Generic;
using System.Linq;

namespace Spine
{
    public delegate void TrackEntryDelegate(TrackEntry trackEntry);

    public class TrackEntry
    {
        internal const float Duration = 0.3f;

        public float TimeScale = 1f;
        public float TrackTime;
        public float AnimationEnd = Duration;
        public event TrackEntryDelegate Complete;

        internal readonly string Name;
        internal readonly bool Loop;
        internal bool Completed;
        internal float LastTime = -1f;

        internal TrackEntry(string name, bool loop)
        {
            Name = name;
            Loop = loop;
        }

        internal void FireComplete()
        {
            Completed = true;
            Complete?.Invoke(this);
        }
    }

    public class AnimationState
    {
        private readonly Dictionary<int, TrackEntry> _tracks = new Dictionary<int, TrackEntry>();

        public event TrackEntryDelegate Complete;

        public TrackEntry SetAnimation(int trackIndex, string animationName, bool loop)
        {
            var entry = new TrackEntry(animationName, loop);
            _tracks[trackIndex] = entry;
            return entry;
        }

        public TrackEntry GetCurrent(int trackIndex)
        {
            TrackEntry entry;
            return _tracks.TryGetValue(trackIndex, out entry) ? entry : null;
        }

        // Poses the skeleton; there is no skeleton data to pose.
        public bool Apply(Skeleton skeleton)
        {
            return _tracks.Count > 0;
        }

        // Advances the current entries; called by the SkeletonGraphic each frame while it is active and enabled.
        internal void Update(float delta)
        {
            foreach (var pair in _tracks.ToList())
            {
                var entry = pair.Value;
                if (GetCurrent(pair.Key) != entry) continue;   // replaced by an earlier handler this frame
                entry.TrackTime += delta * entry.TimeScale;
                var end = entry.AnimationEnd > 0f ? entry.AnimationEnd : TrackEntry.Duration;
                int completions;
                if (entry.Loop)
                {
                    completions = (int)(entry.TrackTime / end) - (entry.LastTime < 0f ? 0 : (int)(entry.LastTime / end));
                }
                else
                {
                    completions = entry.LastTime < end && entry.TrackTime >= end ? 1 : 0;
                }
                entry.LastTime = entry.TrackTime;
                for (var i = 0; i < completions && GetCurrent(pair.Key) == entry; i++)
                {
                    entry.FireComplete();
                    Complete?.Invoke(entry);
                }
            }
        }
    }

    public class Skin
    {
        public string Name { get; }

        public Skin(string name)
        {
            Name = name;
        }
    }

    // A slot in its setup pose: white, opaque.
    public class Slot
    {
        public float R = 1f, G = 1f, B = 1f, A = 1f;
    }

    public class Skeleton
    {
        private readonly Dictionary<string, Slot> _slots = new Dictionary<string, Slot>();

        public Skin Skin { get; private set; } = new Skin("default");

        public void SetSkin(string skinName)
        {
            Skin = new Skin(skinName);
        }

        public void SetSlotsToSetupPose()
        {
            foreach (var slot in _slots.Values)
            {
                slot.R = slot.G = slot.B = slot.A = 1f;
            }
        }

        public Slot FindSlot(string slotName)
        {
            if (string.IsNullOrEmpty(slotName)) return null;
            Slot slot;
            if (!_slots.TryGetValue(slotName, out slot)) _slots[slotName] = slot = new Slot();
            return slot;
        }
    }
}
