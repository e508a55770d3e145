// Stand-in for Wwise's Unity integration (AK.Wwise), a sound engine that can't run here: events and
// RTPCs print and record what the game posts instead of playing sound.
using UnityEngine;

namespace AK.Wwise
{
    public class Event
    {
        static uint _lastPlayingId;
        readonly string _name;

        public Event(string name)
        {
            _name = name;
        }

        /// <summary>
        /// The objects this event was posted on, in order, for the host part to read.
        /// </summary>
        public List<GameObject> Posts { get; } = new();

        public uint Post(GameObject gameObject)
        {
            Posts.Add(gameObject);
            var values = RTPC.values.GetValueOrDefault(gameObject)?.Select(v => $" {v.Key}={v.Value:0.00}");
            Console.WriteLine($"[Wwise] {_name} on {gameObject.name}{string.Concat(values ?? [])}");
            return ++_lastPlayingId;
        }
    }

    public class RTPC
    {
        internal static readonly Dictionary<GameObject, Dictionary<string, float>> values = new();
        readonly string _name;

        public RTPC(string name)
        {
            _name = name;
        }

        public void SetValue(GameObject gameObject, float value)
        {
            if (!values.TryGetValue(gameObject, out var held)) values[gameObject] = held = new();
            held[_name] = value;
        }

        public float GetValue(GameObject gameObject)
        {
            return values[gameObject][_name];
        }
    }
}
