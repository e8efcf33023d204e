// Stand-in for the Spine runtime: skeletons, skins, slot colours and animation tracks.
using System.Collections.Generic;
using UnityEngine;

namespace Spine
{
    public class Skeleton
    {
        static readonly string[] SlotNames = { "ear", "ear2", "eyebrow_single", "jazz/jazz_body_secondColor", "body", "leg", "leg2" };

        readonly List<Slot> slots = new List<Slot>();

        public Skeleton()
        {
            foreach (var name in SlotNames)
                slots.Add(new Slot(name));
        }

        public Slot FindSlot(string slotName)
        {
            return slots.Find(s => s.Name == slotName);
        }

        /// <summary>
        /// Skin, setup pose and colour calls do nothing here, so a skeleton's look never changes.
        /// </summary>
        public void SetSkin(string skinName)
        {
        }

        public void SetSlotsToSetupPose()
        {
        }

        public void SetToSetupPose()
        {
            SetSlotsToSetupPose();
        }

        public void SetColor(Color color)
        {
        }
    }

    public class Slot
    {
        public Slot(string name)
        {
            Name = name;
        }

        public string Name { get; }

        public void SetColor(Color color)
        {
        }
    }

    public class TrackEntry
    {
        public TrackEntry(string animationName)
        {
            AnimationName = animationName;
        }

        public string AnimationName { get; }
    }

    public class AnimationState
    {
        readonly List<TrackEntry> tracks = new List<TrackEntry>();

        /// <summary>
        /// Any animation name is accepted here, where Spine throws for a name its skeleton data
        /// lacks.
        /// </summary>
        public TrackEntry SetAnimation(int trackIndex, string animationName, bool loop)
        {
            while (tracks.Count <= trackIndex)
                tracks.Add(null);
            tracks[trackIndex] = new TrackEntry(animationName);
            return tracks[trackIndex];
        }

        public void ClearTracks()
        {
            tracks.Clear();
        }

        public TrackEntry GetCurrent(int trackIndex)
        {
            return trackIndex < tracks.Count ? tracks[trackIndex] : null;
        }
    }
}
